-- The databases that the DACs read and write, as the SQL Server stand-in runs them (MariaDB).
DROP DATABASE IF EXISTS mideno;
DROP DATABASE IF EXISTS MYPremium;
DROP DATABASE IF EXISTS bulkSMS;
CREATE DATABASE mideno CHARACTER SET utf8mb4;
CREATE DATABASE MYPremium CHARACTER SET utf8mb4;
CREATE DATABASE bulkSMS CHARACTER SET utf8mb4;

USE MYPremium;
CREATE TABLE mk_client (clientID VARCHAR(50), clientname VARCHAR(100), pass VARCHAR(100));

USE bulkSMS;
CREATE TABLE gen_member (membername VARCHAR(100), memberpassword VARCHAR(100), password VARCHAR(100));

USE mideno;
CREATE TABLE MIDENO_BroadcastEvent (
  eventid INT AUTO_INCREMENT PRIMARY KEY, eventdate DATETIME, deptCode VARCHAR(50), campaignCode VARCHAR(100),
  broadcastMsg VARCHAR(2000), orgFilename VARCHAR(255), filename VARCHAR(255), broadcastType TINYINT UNSIGNED,
  languageType TINYINT UNSIGNED, msgType TINYINT UNSIGNED, eventStatus TINYINT UNSIGNED DEFAULT 0,
  fileStatus TINYINT UNSIGNED, adHocUserID VARCHAR(50), paramCount TINYINT UNSIGNED, Groups VARCHAR(100),
  totalNum INT, dateCreated DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE MIDENO_BroadcastPhone (eventid INT, phoneNo VARBINARY(256));
CREATE TABLE UserLogon (SessionID VARCHAR(100), UserID VARCHAR(50), LastActiveDate DATETIME DEFAULT CURRENT_TIMESTAMP,
  LogoutDate DATETIME, isUserOnline TINYINT DEFAULT 1);
CREATE TABLE MIDENO_MOLog (keyid INT, msisdn VARBINARY(256), telcoid VARCHAR(20), MOMsg VARCHAR(1000),
  MODate DATETIME DEFAULT CURRENT_TIMESTAMP, shortcode VARCHAR(20), MOID VARCHAR(50), MTID VARCHAR(50),
  FSMOID VARCHAR(50), processedFlag TINYINT DEFAULT 0, status VARCHAR(20));
CREATE TABLE MIDENO_MTLog_Daily (keyid INT, shortcode VARCHAR(20), msisdn VARBINARY(256), telcoid VARCHAR(20),
  MTMsg VARCHAR(1000), MTDate DATETIME, MTPrice VARCHAR(20), MTID VARCHAR(50), Status VARCHAR(20),
  MOID VARCHAR(50), FSMOID VARCHAR(50));
CREATE TABLE KeywordSelection (KeyID VARCHAR(50), Shortcode VARCHAR(20), Date DATE, Category TINYINT UNSIGNED);
CREATE TABLE MIDENO_ExceptionLogIOD (msisdn VARBINARY(256), shortcode VARCHAR(20), keyid INT, datecreated DATETIME,
  errorCode VARCHAR(50));
CREATE TABLE MIDENO_Shortcode (shortcode INT, Country VARCHAR(50), category VARCHAR(20));
CREATE TABLE MIDENO_API_Info (userid INT AUTO_INCREMENT PRIMARY KEY, username VARCHAR(100), userpass VARCHAR(100));
CREATE TABLE MIDENO_SessionLog (userID VARCHAR(50), loginDate DATETIME, logoutDate DATETIME, sessionID VARCHAR(100));
CREATE TABLE MIDENO_AuditLog (sessionID VARCHAR(100), actionDate DATETIME, module VARCHAR(100), action VARCHAR(100),
  New_Detail VARCHAR(4000), Old_Detail VARCHAR(4000));
CREATE TABLE MIDENO_Module (modid INT PRIMARY KEY, moduleName VARCHAR(100), NavigateURL VARCHAR(255),
  ParentModuleCode INT);
CREATE TABLE MIDENO_BlockNoList (id INT AUTO_INCREMENT PRIMARY KEY, phoneNumber VARBINARY(256), Remark VARCHAR(255),
  userID INT, Date DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE MIDENO_User (uid INT AUTO_INCREMENT PRIMARY KEY, userid VARCHAR(50), username VARCHAR(100),
  userpass VARCHAR(255), deptcode VARCHAR(50), groupid INT, email VARCHAR(100), mobilephone VARCHAR(30), status INT,
  datecreated DATETIME DEFAULT CURRENT_TIMESTAMP, Notification_montly SMALLINT DEFAULT 0,
  Notification_daily SMALLINT DEFAULT 0, Notification_email SMALLINT DEFAULT 0);
CREATE TABLE MIDENO_Department (deptID INT AUTO_INCREMENT PRIMARY KEY, deptCode VARCHAR(50), deptName VARCHAR(100),
  description VARCHAR(255), status TINYINT DEFAULT 1);
CREATE TABLE MIDENO_Keyword (keyid INT AUTO_INCREMENT PRIMARY KEY, deptCode VARCHAR(50), shortcode INT,
  keyword VARCHAR(50), description VARCHAR(255), status TINYINT, price DECIMAL(10, 2));
CREATE TABLE KeywordCode (ShortCode INT, Keyword VARCHAR(50));
CREATE TABLE MIDENO_Group (groupid INT PRIMARY KEY, groupname VARCHAR(100), groupcontrol VARCHAR(255));
CREATE TABLE MIDENO_GroupModuleMatrix (groupid INT, modid INT, readflag BOOLEAN, writeflag BOOLEAN);
CREATE TABLE MIDENO_BulkLog_Daily (id INT AUTO_INCREMENT PRIMARY KEY, deptCode VARCHAR(50), campaignCode VARCHAR(100),
  msisdn VARBINARY(256), keyid VARCHAR(50), MTMessage VARCHAR(2000), Priority VARCHAR(10), type VARCHAR(20),
  userid VARCHAR(100), password VARCHAR(100), groupID VARCHAR(50), status VARCHAR(50), mtid BIGINT);
CREATE TABLE MIDENO_BulkLog (campaignCode VARCHAR(100), deptCode VARCHAR(50));
CREATE TABLE MIDENO_ExceptionLogBulk (msisdn VARBINARY(256), campaignCode VARCHAR(100), errorcode VARCHAR(50),
  shortcode VARCHAR(20), keyword VARCHAR(50), deptCode VARCHAR(50));
CREATE TABLE TransactionTypes (ID INT AUTO_INCREMENT PRIMARY KEY, TranType VARCHAR(50), TranName VARCHAR(100),
  APIType TINYINT UNSIGNED, IsActive TINYINT, created DATETIME, modified DATETIME);
CREATE TABLE DepartsTrans (DeptID INT, TranID INT);
CREATE TABLE MIDENO_Whitelist (ID INT AUTO_INCREMENT PRIMARY KEY, Msisdn VARBINARY(256), Telco VARCHAR(50),
  Remark VARCHAR(255), ModifiedBy INT, ModifiedDate DATETIME);

DELIMITER //
-- The names of the modules that the group may read, comma-joined.
CREATE FUNCTION CombineModule(p_groupid INT) RETURNS VARCHAR(4000) READS SQL DATA
BEGIN
  RETURN (SELECT GROUP_CONCAT(m.moduleName ORDER BY m.modid SEPARATOR ',')
          FROM MIDENO_GroupModuleMatrix g JOIN MIDENO_Module m ON m.modid = g.modid
          WHERE g.groupid = p_groupid AND g.readflag = 1);
END//
-- Every module, with the group's read and write rights on it.
CREATE PROCEDURE GetModules(p_groupid INT)
BEGIN
  SELECT m.modid, m.moduleName, m.NavigateURL, m.ParentModuleCode AS parentmodulecode,
         COALESCE(g.readflag, 0) AS readflag, COALESCE(g.writeflag, 0) AS writeflag
  FROM MIDENO_Module m LEFT JOIN MIDENO_GroupModuleMatrix g ON g.modid = m.modid AND g.groupid = p_groupid
  ORDER BY m.modid;
END//
-- The top modules that the user's group may read, with their child pages.
CREATE PROCEDURE GetUserGroupModule(p_uid INT)
BEGIN
  SELECT m.modid, m.moduleName, m.NavigateURL, m.ParentModuleCode AS parentmodulecode
  FROM MIDENO_Module m
  WHERE COALESCE(m.ParentModuleCode, m.modid) IN (
    SELECT g.modid FROM MIDENO_GroupModuleMatrix g JOIN MIDENO_User u ON u.groupid = g.groupid
    JOIN MIDENO_Module p ON p.modid = g.modid
    WHERE u.uid = p_uid AND g.readflag = 1 AND p.ParentModuleCode IS NULL)
  ORDER BY m.modid;
END//
DELIMITER ;
