/* Daldadex database: the tables the BLL's jobs read and write. Keys are CHAR(16) OCTETS, as CHAR_TO_UUID gives. */
create domain D_ID as char(16) character set octets;
create domain D_MONEY as numeric(18,4) default 0;

create table TB_CHUNGTU (IDCHUNGTU D_ID not null primary key, NGAYGHISO timestamp, ISHACHTOAN smallint);
create table TB_DINHKHOAN (IDDINHKHOAN D_ID not null primary key, IDCHUNGTU D_ID references TB_CHUNGTU,
    IDTAIKHOAN D_ID, TAIKHOANDU varchar(20), HESO smallint, SOTIEN D_MONEY);
create table TB_CHITIETROW (IDCHITIETROW D_ID not null primary key, IDDINHKHOAN D_ID references TB_DINHKHOAN,
    SOLUONG D_MONEY, SOLUONGXUAT D_MONEY, DONGIA D_MONEY, SOTIEN D_MONEY, SOTIENNT D_MONEY);
/* One line for each object a row concerns: its material and its warehouse. */
create table TB_CHITIET (IDCHITIETROW D_ID not null references TB_CHITIETROW, ID D_ID not null);
create table TB_CHITIETROW_TMP (IDCHITIETROW D_ID not null primary key,
    SOLUONG D_MONEY, SOLUONGXUAT D_MONEY, DONGIA D_MONEY, SOTIEN D_MONEY, SOTIENNT D_MONEY, USERNAME varchar(50));
create table DM_TAIKHOAN (IDTAIKHOAN D_ID not null primary key, MA varchar(20));
create table DMS_NHOMCHITIET (ID D_ID not null primary key);
create table DM_CHITIET (ID D_ID not null primary key, MA varchar(20), IDNHOM D_ID);

/* Employees, and the two lookups EmployeeManager reads. */
create table EMPLOYEETYPE (EMPLOYEETYPEID integer not null primary key, NAME varchar(20) not null);
create table SALARYRANGE (EMPLOYEETYPEID integer not null references EMPLOYEETYPE,
    FROMSALARY integer not null, TOSALARY integer not null);
create table EMPLOYEE (EMPLOYEEID integer not null primary key, NAME varchar(50) not null,
    EMPLOYEETYPE integer references EMPLOYEETYPE, SALARY double precision);

/* One type for each EnumEmployeeType member; salary ranges follow EmployeeManager.GetTax's bands. */
insert into EMPLOYEETYPE values (0, 'FullTime');
insert into EMPLOYEETYPE values (1, 'PartTime');
insert into SALARYRANGE values (0, 4000, 8000);
insert into SALARYRANGE values (0, 8000, 12000);
insert into SALARYRANGE values (0, 12000, 16000);
insert into SALARYRANGE values (1, 0, 4000);
insert into SALARYRANGE values (1, 4000, 8000);
commit;
