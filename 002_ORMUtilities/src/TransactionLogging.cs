/*
 * Compares two objects property by property and returns a TransactionLog entry for each public
 * property of the new object whose text differs from the old one. Each entry records the property
 * name and both values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Web;
using ORMDataModel;

namespace ORMUtilities
{
    public class TransactionLogging
    {
        public List<TransactionLog> TransactionBatch(object newObject, object oldObject, string[] excludedProperties)
        {
            List<TransactionLog> changeList = new List<TransactionLog>();
            PropertyInfo[] props;
            Type oldType = oldObject.GetType();
            Type newType = newObject.GetType();
            props = newType.GetProperties();

            foreach (PropertyInfo pi in props)
            {
                // A null exclusion list means every property is compared.
                if (excludedProperties != null && excludedProperties.Contains(pi.Name))
                    continue;

                // When the types differ the old property is found by name; if absent it is null
                // and the property is skipped.
                PropertyInfo oldPi = (oldType == newType) ? pi : oldType.GetProperty(pi.Name);
                if (oldPi != null)
                {
                    object newValue = pi.GetValue(newObject, null);
                    object oldValue = oldPi.GetValue(oldObject, null);
                    // Comparison is on strings, so null and an empty string count as equal.
                    string oldValueStr = Convert.ToString(oldValue);
                    string newValueStr = Convert.ToString(newValue);

                    if (oldValueStr != newValueStr)
                    {
                        var transObj = new TransactionLog();
                        transObj.NewValue = Convert.ToString(newValue);
                        transObj.OldValue = Convert.ToString(oldValue);
                        transObj.TransactionEntity = pi.Name;
                        changeList.Add(transObj);
                    }
                }
            }
            return changeList;
        }
    }
}
