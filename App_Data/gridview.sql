CREATE TABLE Item (ItemId INT PRIMARY KEY, Name NVARCHAR(50), Price DECIMAL(10,2));
INSERT INTO Item VALUES (1, 'Pen', 2.50), (2, 'Pencil', 1.25), (3, 'Notebook', 4.00), (4, 'Eraser', 0.75), (5, 'Ruler', 3.10);
