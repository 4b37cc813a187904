-- Makes the tables of the three back-ends and of PerformanceLogging on a SQLite file.
DROP TABLE IF EXISTS Customer;
DROP TABLE IF EXISTS Transactions;
DROP TABLE IF EXISTS PERFORMANCE_MONITOR;

CREATE TABLE Customer (
    CustomerID INTEGER PRIMARY KEY AUTOINCREMENT,
    CustomerCode NVARCHAR(50),
    CompanyName NVARCHAR(100),
    ContactName NVARCHAR(100)
);

CREATE TABLE Transactions (
    TransactionLogID INTEGER PRIMARY KEY AUTOINCREMENT,
    TransactionEntity NVARCHAR(100),
    OldValue NVARCHAR(1000),
    NewValue NVARCHAR(1000)
);

CREATE TABLE PERFORMANCE_MONITOR (
    PerformanceMonitorID INTEGER PRIMARY KEY AUTOINCREMENT,
    FunctionName NVARCHAR(200),
    ElapsedTime BIGINT,
    Parameters NVARCHAR(1000),
    DateCreated DATETIME
);
