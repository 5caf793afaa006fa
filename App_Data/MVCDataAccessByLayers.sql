CREATE TABLE Employee (EmployeeID INTEGER PRIMARY KEY, Name NVARCHAR(50) NOT NULL, City NVARCHAR(50) NOT NULL);
INSERT INTO Employee (Name, City) VALUES ('Asha', 'Kolkata'), ('Vikram', 'Jaipur'), ('Meera', 'Bhopal');
