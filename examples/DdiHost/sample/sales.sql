CREATE TABLE customer (id INTEGER PRIMARY KEY, name TEXT, country TEXT);
INSERT INTO customer VALUES (1, 'Alice', 'FR'), (2, 'Bruno', 'FR'), (3, 'Carla', 'IT');
CREATE TABLE orders (id INTEGER PRIMARY KEY, customer_id INTEGER, amount REAL);
INSERT INTO orders VALUES (10, 1, 120.5), (11, 1, 80), (12, 3, 42.25);
