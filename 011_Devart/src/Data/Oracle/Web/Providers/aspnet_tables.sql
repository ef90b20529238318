-- Tables of the ASP.NET providers (membership, roles, profile, web-parts personalization,
-- session state, site map, web events), as the providers' SQL uses them. Run once in the schema
-- of the connection string's user. The extended role provider creates its own webpages_* tables.
CREATE TABLE aspnet_users (
  userid RAW(16) PRIMARY KEY,
  applicationname VARCHAR2(255) NOT NULL,
  username VARCHAR2(255) NOT NULL,
  lastactivitydate TIMESTAMP,
  isanonymous NUMBER(1) DEFAULT 0 NOT NULL
);
CREATE TABLE aspnet_membership (
  userid RAW(16) PRIMARY KEY REFERENCES aspnet_users (userid),
  password VARCHAR2(128) NOT NULL,
  passwordformat NUMBER(10) NOT NULL,
  email VARCHAR2(256),
  passwordquestion VARCHAR2(256),
  passwordanswer VARCHAR2(128),
  isapproved NUMBER(1) NOT NULL,
  islockedout NUMBER(1) NOT NULL,
  createdate TIMESTAMP,
  lastlogindate TIMESTAMP,
  lastpasswordchangeddate TIMESTAMP,
  lastlockoutdate TIMESTAMP,
  failedpwdattemptcount NUMBER(10) DEFAULT 0 NOT NULL,
  failedpwdattemptwindowstart TIMESTAMP,
  failedpwdanswercount NUMBER(10) DEFAULT 0 NOT NULL,
  failedpwdanswerwindowstart TIMESTAMP,
  comments VARCHAR2(2000)
);
CREATE TABLE aspnet_roles (
  roleid RAW(16) PRIMARY KEY,
  applicationname VARCHAR2(255) NOT NULL,
  rolename VARCHAR2(255) NOT NULL
);
CREATE TABLE aspnet_usersinroles (
  userid RAW(16) NOT NULL REFERENCES aspnet_users (userid),
  roleid RAW(16) NOT NULL REFERENCES aspnet_roles (roleid),
  PRIMARY KEY (userid, roleid)
);
CREATE TABLE aspnet_profiles (
  userid RAW(16) PRIMARY KEY REFERENCES aspnet_users (userid),
  propertynames BLOB,
  propertyvaluesstring BLOB,
  propertyvaluesbinary BLOB,
  lastupdateddate TIMESTAMP
);
CREATE TABLE aspnet_personalization (
  userid VARCHAR2(36),
  path VARCHAR2(255) NOT NULL,
  applicationname VARCHAR2(255) NOT NULL,
  personalizationblob BLOB
);
CREATE TABLE aspnet_sessions (
  sessionid VARCHAR2(80) NOT NULL,
  applicationname VARCHAR2(255) NOT NULL,
  created TIMESTAMP NOT NULL,
  expires TIMESTAMP NOT NULL,
  lockdate TIMESTAMP,
  lockid NUMBER(10) NOT NULL,
  timeout NUMBER(10) NOT NULL,
  locked NUMBER(1) NOT NULL,
  sessionitems BLOB,
  flags NUMBER(10) NOT NULL,
  PRIMARY KEY (sessionid, applicationname)
);
CREATE TABLE aspnet_sitemap (
  id NUMBER(10) PRIMARY KEY,
  applicationname VARCHAR2(255) NOT NULL,
  parentid NUMBER(10),
  url VARCHAR2(512),
  title VARCHAR2(256),
  description VARCHAR2(512),
  roles VARCHAR2(512)
);
CREATE TABLE aspnet_webevent_events (
  eventid CHAR(32) PRIMARY KEY,
  eventtimeutc TIMESTAMP NOT NULL,
  eventtime TIMESTAMP NOT NULL,
  eventtype VARCHAR2(256) NOT NULL,
  eventsequence NUMBER(19) NOT NULL,
  eventoccurrence NUMBER(19) NOT NULL,
  eventcode NUMBER(10) NOT NULL,
  eventdetailcode NUMBER(10) NOT NULL,
  message VARCHAR2(1024),
  applicationpath VARCHAR2(256),
  applicationvirtualpath VARCHAR2(256),
  machinename VARCHAR2(256) NOT NULL,
  requesturl VARCHAR2(1024),
  exceptiontype VARCHAR2(256),
  details CLOB
);
