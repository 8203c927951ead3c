-- A small database for the MySQL data source, on the Debian MariaDB that stubs/start.sh starts.
CREATE DATABASE IF NOT EXISTS workflow;
CREATE USER IF NOT EXISTS 'wf'@'127.0.0.1' IDENTIFIED BY 'wf-2026';
GRANT ALL ON workflow.* TO 'wf'@'127.0.0.1';
CREATE TABLE IF NOT EXISTS workflow.kunden (nr INT PRIMARY KEY, name VARCHAR(50));
INSERT IGNORE INTO workflow.kunden VALUES (1, 'Meyer'), (2, 'Mertens'), (3, 'Schulz');
