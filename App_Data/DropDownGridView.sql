CREATE TABLE EmployeeTeam (Employee_Id INT PRIMARY KEY, Name NVARCHAR(50), IsManager BIT, Manager_ID INT);
INSERT INTO EmployeeTeam VALUES (1, 'Anil', 1, NULL), (2, 'Bina', 1, NULL), (3, 'Chetan', 1, NULL),
  (4, 'Deepa', 0, 1), (5, 'Esha', 0, 1), (6, 'Farhan', 0, 2), (7, 'Gita', 0, 2), (8, 'Hari', 0, 2);
