CREATE TABLE IN_State (S_Id INT PRIMARY KEY, S_Name NVARCHAR(50));
CREATE TABLE IN_City (C_Id INT PRIMARY KEY, C_Name NVARCHAR(50), S_Id INT REFERENCES IN_State (S_Id));
INSERT INTO IN_State VALUES (1, 'Gujarat'), (2, 'Maharashtra'), (3, 'Goa');
INSERT INTO IN_City VALUES (1, 'Ahmedabad', 1), (2, 'Surat', 1), (3, 'Mumbai', 2), (4, 'Pune', 2), (5, 'Nagpur', 2);
