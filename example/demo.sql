-- Demo rows for the example program (and the tests): loaded once into a new book.
insert into subjectinfo (sbicode, sbiname, sbiparent, sbidirect) values
    ('010201', '工商银行', '0102', 'D'),
    ('010202', '建设银行', '0102', 'D');
insert into classinfo (clicode, cliname, cliparent) values
    ('01', '五金', ''),
    ('0101', '螺丝', '01'),
    ('0102', '螺母', '01'),
    ('02', '电器', '');
insert into goodsinfo (gdicode, gdiname, gdiclass, gdiunit, gdispec, gdispell, gdisellprice1, gdibuyprice1, gdirecvprice, gdisendprice, gdiminprice, gdimaxprice) values
    ('01010001', '十字螺丝', '0101', '个', 'M4', 'SZLS', 0.5, 0.2, 0.25, 0.55, 0.4, 0.3),
    ('01010002', '一字螺丝', '0101', '个', 'M5', 'YZLS', 0.6, 0.3, 0.3, 0.6, 0.5, 0.35),
    ('01020001', '六角螺母', '0102', '个', 'M4', 'LJLM', 0.3, 0.1, 0.1, 0.3, 0.2, 0.15),
    ('020001', '插座', '02', '只', '五孔', 'CZ', 25, 15, 16, 26, 20, 18);
insert into storeinfo (sricode, sriname) values ('01', '总仓'), ('02', '门店仓');
insert into deptinfo (dpicode, dpiname, dpitype, dpispell, dpiman, dpitel) values
    ('S001', '宏达五金厂', '1', 'HDWJC', '王经理', '021-5550101'),
    ('D001', '城东分店', '2', 'CDFD', '李店长', '021-5550102'),
    ('C001', '张记装修', '3', 'ZJZX', '张先生', '139-0000-0001'),
    ('E001', '顺风快递', '4', 'SFKD', '赵师傅', '400-000-0001');
insert into emplinfo (emicode, eminame) values ('001', '陈会计'), ('002', '刘业务');
insert into branchinfo (bricode, briname) values ('01', '总部'), ('02', '城东分店');
insert into tradebill (trbcode, trbtype, trbdate, trbdept, trbstate) values
    ('0320260101001', '03', '2026-01-01', 'S001', '正常'),
    ('0420260102001', '04', '2026-01-02', 'C001', '正常'),
    ('0420260103001', '04', '2026-01-03', 'C001', '撤销');
insert into goodsitem (gsibill, gsigoods, gsistore, gsinum, gsiprice) values
    ('0320260101001', '01010001', '01', 1000, 0.2),
    ('0320260101001', '01010001', '02', 200, 0.2),
    ('0320260101001', '020001', '01', 10, 15),
    ('0420260102001', '01010001', '01', -300, 0.5),
    ('0420260103001', '020001', '01', -5, 25);
insert into moneyitem (mnibill, mnisubject, mnidept, mnidebit, mnicredit) values
    ('0320260101001', '0201', 'S001', 0, 350),
    ('0320260101001', '010201', 'S001', 0, 0),
    ('0420260102001', '0104', 'C001', 150, 0),
    ('0420260102001', '0101', 'C001', 100, 0),
    ('0420260103001', '0101', 'C001', 125, 0);
