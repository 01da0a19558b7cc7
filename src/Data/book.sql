-- Schema of a book (account set), in the SQL the SQL Server stand-in runs (SQLite with its
-- procedure convention, see stubs/SqlServer/Sql.cs). Batches are separated by lines holding "go".
-- Every batch may run again on an existing book: it only creates what is missing.

-- 科目: sbidirect is D (debit: assets, expenses) or C (credit: the others)
create table if not exists subjectinfo (
    sbicode varchar(20) primary key,
    sbiname nvarchar(50) not null,
    sbiparent varchar(20) not null default '',
    sbidirect varchar(1) not null default 'D'
);
-- 商品分类
create table if not exists classinfo (
    clicode varchar(20) primary key,
    cliname nvarchar(50) not null,
    cliparent varchar(20) not null default ''
);
-- 商品
create table if not exists goodsinfo (
    gdicode varchar(30) primary key,
    gdiname nvarchar(100) not null,
    gdiclass varchar(20) not null default '',
    gdiunit nvarchar(10) default '',
    gdispec nvarchar(50) default '',
    gdimodel nvarchar(50) default '',
    gdibarcode varchar(50) default '',
    gdispell varchar(50) default '',
    gdifactory nvarchar(100) default '',
    gdimemo nvarchar(200) default '',
    gdisellprice1 float default 0,
    gdisellprice2 float default 0,
    gdisellprice3 float default 0,
    gdiminprice float default 0,
    gdibuyprice1 float default 0,
    gdibuyprice2 float default 0,
    gdibuyprice3 float default 0,
    gdimaxprice float default 0,
    gdirecvprice float default 0,
    gdisendprice float default 0,
    gdiminnum float default 0,
    gdimaxnum float default 0
);
-- 仓库
create table if not exists storeinfo (
    sricode varchar(20) primary key,
    sriname nvarchar(50) not null
);
-- 往来单位: dpitype 1 supplier, 2 both, 3 customer, 4 express (Global.FLG_DEPT_TYPE_*)
create table if not exists deptinfo (
    dpicode varchar(20) primary key,
    dpiname nvarchar(100) not null,
    dpitype varchar(1) not null,
    dpispell varchar(50) default '',
    dpiman nvarchar(30) default '',
    dpitel varchar(30) default '',
    dpimobile varchar(30) default '',
    dpifax varchar(30) default '',
    dpiemail varchar(50) default '',
    dpiweb varchar(100) default '',
    dpiqq varchar(30) default '',
    dpimsn varchar(50) default '',
    dpiww varchar(50) default '',
    dpiskype varchar(50) default '',
    dpiaddr nvarchar(200) default '',
    dpimemo nvarchar(200) default ''
);
-- 职员
create table if not exists emplinfo (
    emicode varchar(20) primary key,
    eminame nvarchar(30) not null
);
-- 分支机构
create table if not exists branchinfo (
    bricode varchar(20) primary key,
    briname nvarchar(50) not null
);
-- 工作日志: the five values SQL.WorkLog inserts (text, result, operator, date, time)
create table if not exists worklog (
    wlgtext nvarchar(500),
    wlgresult nvarchar(100),
    wlgoper nvarchar(30),
    wlgdate varchar(10),
    wlgtime varchar(8)
);
-- 单据: trbstate is Global.FLG_BILL_STAT_NORMAL (正常) or FLG_BILL_STAT_CANCEL (撤销)
create table if not exists tradebill (
    trbcode varchar(30) primary key,
    trbtype varchar(2) not null,
    trbdate varchar(10) not null,
    trbdept varchar(20) default '',
    trbstate nvarchar(10) not null default '正常'
);
-- 单据资金明细
create table if not exists moneyitem (
    mnibill varchar(30) not null,
    mnisubject varchar(20) not null,
    mnidept varchar(20) default '',
    mnidebit float default 0,
    mnicredit float default 0
);
-- 单据商品明细: gsinum is signed (in > 0, out < 0)
create table if not exists goodsitem (
    gsibill varchar(30) not null,
    gsigoods varchar(30) not null,
    gsistore varchar(20) not null,
    gsinum float default 0,
    gsiprice float default 0
);
-- 单据编号: the last running number per bill type and day (sp_get_billcode)
create table if not exists billcode (
    blctype varchar(2) not null,
    blcdate varchar(8) not null,
    blcnum integer not null default 0,
    primary key (blctype, blcdate)
);
go

create view if not exists vnormalbill as
    select * from tradebill where trbstate = '正常';
create view if not exists vmoneylist as
    select mnisubject as mnlsubject, sum(mnidebit - mnicredit) as mnlamt
    from vnormalbill, moneyitem where trbcode = mnibill group by mnisubject;
create view if not exists vstocklist as
    select gsigoods as stlgoods, gsistore as stlstore, sum(gsinum) as stlnum
    from vnormalbill, goodsitem where trbcode = gsibill group by gsigoods, gsistore;
-- gdicost: the average cost price, weighted by quantity, of the incoming lines of normal bills
create view if not exists vgoodsinfo as
    select goodsinfo.*, ifnull((select sum(gsinum * gsiprice) / sum(gsinum) from vnormalbill, goodsitem
        where trbcode = gsibill and gsigoods = gdicode and gsinum > 0), 0) as gdicost
    from goodsinfo;
go

-- 取单据编号: <type><yyyymmdd><0001>, one higher on each call for the type and day
create or alter procedure sp_get_billcode @blctype varchar(2), @billno nvarchar(30) output, @errmsg nvarchar(80) output as
    insert or ignore into billcode (blctype, blcdate, blcnum) values (@blctype, strftime('%Y%m%d', 'now', 'localtime'), 0);
    update billcode set blcnum = blcnum + 1 where blctype = @blctype and blcdate = strftime('%Y%m%d', 'now', 'localtime');
    select blctype || blcdate || substr('000' || blcnum, -4) as billno, '' as errmsg
    from billcode where blctype = @blctype and blcdate = strftime('%Y%m%d', 'now', 'localtime')
go

-- 取商品编号: <class code><0001>, the next free number among the class's goods
create or alter procedure sp_get_goodscode @code varchar(20), @gdicode varchar(30) output, @errmsg nvarchar(80) output as
    select @code || substr('000' || (ifnull(max(cast(substr(gdicode, length(@code) + 1) as integer)), 0) + 1), -4) as gdicode, '' as errmsg
    from goodsinfo where gdiclass = @code and length(gdicode) = length(@code) + 4 and substr(gdicode, 1, length(@code)) = @code
go

-- 基础科目 (Global.FLG_SUB_*)
insert or ignore into subjectinfo (sbicode, sbiname, sbiparent, sbidirect) values
    ('01', '资产', '', 'D'),
    ('02', '负债', '', 'C'),
    ('03', '收入', '', 'C'),
    ('04', '费用', '', 'D'),
    ('05', '权益', '', 'C'),
    ('0101', '现金', '01', 'D'),
    ('0102', '银行', '01', 'D'),
    ('0104', '客户往来', '01', 'D'),
    ('0201', '外部往来', '02', 'C'),
    ('0302', '其它收入', '03', 'C'),
    ('0402', '物料成本', '04', 'D'),
    ('040206', '利润扣减', '0402', 'D');
go
