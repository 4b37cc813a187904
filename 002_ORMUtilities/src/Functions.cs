/*
 * Computes how many pages a record count fills at a given page size, rounding any partial last
 * page up.
 */
using System;

namespace ORMUtilities
{
    public class Functions
    {
        public static long CalculateTotalPages(long numberOfRecords, int pageSize)
        {
            long rmdr;
            System.Math.DivRem(numberOfRecords, pageSize,out rmdr);
            long totalPages;
            // Example: 25 records at 10 per page leaves remainder 5, so 2 + 1 = 3 pages.
            if (rmdr > 0)
                totalPages = numberOfRecords / pageSize + 1;
            else
                totalPages = numberOfRecords / pageSize;

            return totalPages;

        }
    }
}
