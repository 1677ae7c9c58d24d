INSERT INTO Shop VALUES (1, 'north', 'n0rth', 'North Street', 7, 1),
    (2, 'east', 'e4st', 'East Market', 9, 0);
