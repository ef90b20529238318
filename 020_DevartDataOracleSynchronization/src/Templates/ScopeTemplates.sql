CREATE TABLE {Name} (
  template_local_id NUMBER(10) NULL,
  template_name NVARCHAR2(100) NOT NULL PRIMARY KEY,
  config_id RAW(16) NOT NULL,
  template_description NCLOB NULL)
