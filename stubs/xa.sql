-- STAND-IN for XA's IBM i database: the XA user, its own database and in it the library AMFLIB1
-- with the files that the program reads and writes. Run as the postgres superuser with psql; it can
-- be run again.
SELECT 'CREATE ROLE xauser LOGIN PASSWORD ''xapass''' WHERE NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'xauser')\gexec
SELECT 'CREATE DATABASE xauser OWNER xauser' WHERE NOT EXISTS (SELECT FROM pg_database WHERE datname = 'xauser')\gexec
\connect xauser
SET ROLE xauser;
CREATE SCHEMA IF NOT EXISTS AMFLIB1;
-- SystemLink audit rows (InsertAuditsIntoXA)
CREATE TABLE IF NOT EXISTS AMFLIB1.SYSLNKFB (LOGDTE NUMERIC(7), LOGTME NUMERIC(6), LOGUSR VARCHAR(10),
    LOGPRC VARCHAR(256), LOGPID VARCHAR(256), LOGRES VARCHAR(20), LOGTXT VARCHAR(256));
-- Routing headers and routing operations (ActionInMapping, BuildDeleteRecords)
CREATE TABLE IF NOT EXISTS AMFLIB1.RTGHDR (STID VARCHAR(3), RTID VARCHAR(15), RTVR VARCHAR(3), RTHD VARCHAR(30));
CREATE TABLE IF NOT EXISTS AMFLIB1.RTGOPR (STID VARCHAR(3), RTID VARCHAR(15), RTVR VARCHAR(3), OPSEQ VARCHAR(4),
    WKCTR VARCHAR(5), RUNMC VARCHAR(12), RUNLB VARCHAR(12), OPDSC VARCHAR(30), SULHR VARCHAR(12), SUCSZ VARCHAR(12),
    OPSTC VARCHAR(2));
