CREATE TABLE {Name} (
  schema_major_version NUMBER(10) NOT NULL,
  schema_minor_version NUMBER(10) NOT NULL,
  schema_extended_info NVARCHAR2(100) NULL)
