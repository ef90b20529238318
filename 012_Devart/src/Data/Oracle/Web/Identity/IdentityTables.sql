-- Tables of the ASP.NET Identity stores, as the stores' SQL uses them (quoted mixed-case names).
-- Run once in the schema that the data source's schemaName names (or the connection's user).
CREATE TABLE "AspNetUsers" (
  "Id" VARCHAR2(128) PRIMARY KEY,
  "UserName" VARCHAR2(256) NOT NULL UNIQUE,
  "Email" VARCHAR2(256),
  "EmailConfirmed" NUMBER(1) NOT NULL,
  "PasswordHash" VARCHAR2(2000),
  "SecurityStamp" VARCHAR2(2000),
  "PhoneNumber" VARCHAR2(256),
  "PhoneNumberConfirmed" NUMBER(1) NOT NULL,
  "TwoFactorEnabled" NUMBER(1) NOT NULL,
  "LockoutEndDateUtc" TIMESTAMP,
  "LockoutEnabled" NUMBER(1) NOT NULL,
  "AccessFailedCount" NUMBER(10) NOT NULL
);
CREATE TABLE "AspNetRoles" (
  "Id" VARCHAR2(128) PRIMARY KEY,
  "Name" VARCHAR2(256) NOT NULL UNIQUE
);
CREATE TABLE "AspNetUserRoles" (
  "UserId" VARCHAR2(128) NOT NULL REFERENCES "AspNetUsers" ("Id"),
  "RoleId" VARCHAR2(128) NOT NULL REFERENCES "AspNetRoles" ("Id"),
  PRIMARY KEY ("UserId", "RoleId")
);
CREATE TABLE "AspNetUserClaims" (
  "UserId" VARCHAR2(128) NOT NULL REFERENCES "AspNetUsers" ("Id"),
  "ClaimType" VARCHAR2(256) NOT NULL,
  "ClaimValue" VARCHAR2(2000)
);
CREATE TABLE "AspNetUserLogins" (
  "LoginProvider" VARCHAR2(128) NOT NULL,
  "ProviderKey" VARCHAR2(128) NOT NULL,
  "UserId" VARCHAR2(128) NOT NULL REFERENCES "AspNetUsers" ("Id"),
  PRIMARY KEY ("LoginProvider", "ProviderKey", "UserId")
);
