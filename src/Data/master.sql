-- Master catalog (created by the native core's CreateMaster*): the list of books a caller keeps.
create table if not exists bookinfo
(
    bkicode varchar(20) not null primary key,
    bkiname nvarchar(100) not null
)
go
