CREATE DATABASE Beispiel;
USE Beispiel;
CREATE TABLE kunden (nr int, name nvarchar(100));
INSERT INTO kunden (nr, name) VALUES (1, 'Meyer'), (2, 'Mertens'), (3, 'Schulz');
CREATE TABLE stub_users (name nvarchar(50), password nvarchar(50));
INSERT INTO stub_users (name, password) VALUES ('wf', 'wf-2026');
