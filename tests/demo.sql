-- The demo database the tests and the example run against (loaded by .ci/run as root).
CREATE DATABASE demo;
CREATE USER 'studio'@'%' IDENTIFIED BY 'studio_pw';
CREATE USER 'studio'@'localhost' IDENTIFIED BY 'studio_pw';
GRANT ALL ON demo.* TO 'studio'@'%';
GRANT ALL ON demo.* TO 'studio'@'localhost';
CREATE USER 'mixed'@'%' IDENTIFIED BY 'Mixed-Pw';
CREATE USER 'mixed'@'localhost' IDENTIFIED BY 'Mixed-Pw';
GRANT ALL ON demo.* TO 'mixed'@'%';
GRANT ALL ON demo.* TO 'mixed'@'localhost';
CREATE TABLE demo.items (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(50) NOT NULL, price DECIMAL(8,2) NULL, photo BLOB NULL);
INSERT INTO demo.items (name, price, photo) VALUES ('apple', 1.50, X'0AFF'), ('pear', NULL, NULL);
CREATE VIEW demo.item_names AS SELECT name FROM demo.items;
