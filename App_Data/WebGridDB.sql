CREATE TABLE Employee (Id INT PRIMARY KEY, Name NVARCHAR(50), City NVARCHAR(50), MobileNo BIGINT);
INSERT INTO Employee VALUES (1, 'Amit', 'Delhi', 9876543210), (2, 'Neha', 'Mumbai', 9812345678), (3, 'Ravi', 'Chennai', NULL), (4, 'Sara', 'Pune', 9898989898);
