-- =============================================================================================
-- ULB payments (api/PaymentULBApi: A & OE and IEC payments of a ULB to its AOE/IEC payees),
-- admin-expense and adjustment payments, the payment cashbook and PPA verification.
-- Tables: aeoandiecpaymentstracking (the A & OE / IEC payments; status is the workflow stage of
-- module 'AOE and IEC Payments', then the posting's outcome), aeoniecpaymentlimitledger
-- (adjustLimitANOENICEPayments: what the payments hold of the ULB's A & OE / IEC limits).
-- The queue is transactionqueue (db/42_account_links.sql), module 'AOE and IEC Payments'.
-- =============================================================================================

create table if not exists aeoandiecpaymentstracking (
    aeoandiecpaymentid   serial primary key,
    ulbaccountid         int,
    configtype           int not null default 0,     -- 1: A & OE, 2: IEC
    configid             int not null default 0,     -- the AOE/IEC payee (aeoandiecpayeemaster)
    amount               numeric(20, 2) not null default 0,
    remark               varchar(500),
    userid               int,
    tds                  numeric(20, 2) not null default 0,
    it                   numeric(20, 2) not null default 0,
    igst                 numeric(20, 2) not null default 0,
    cgst                 numeric(20, 2) not null default 0,
    sgst                 numeric(20, 2) not null default 0,
    secdep               numeric(20, 2) not null default 0,
    mobileauthentication int not null default 0,
    ulbid                int,
    childulbid           int,
    status               varchar(200) not null default '',
    isexecuted           int not null default 0,
    approvedrejected     int not null default 0,
    rejectionremark      varchar(500),
    createddate          timestamp not null default localtimestamp,
    updatedby            int,
    updateddate          timestamp
);

create table if not exists aeoniecpaymentlimitledger (
    id          serial primary key,
    userid      int,
    paymentid   bigint,
    debitcredit varchar(10),
    amount      numeric(20, 2),
    configtype  int,
    ulbid       int,
    createddate timestamp not null default localtimestamp
);

-- The queue rows of these payments carry the payee's mobile number encrypted (clsEncr).
alter table transactionqueue alter column creditaccmobile type text;

create or replace function lms_ulbpay_configname(p_configtype int) returns text language sql immutable as $$
    select case p_configtype when 1 then 'A & OE' when 2 then 'IEC' else '' end
$$;

-- The ULB's A & OE (1) or IEC (2) limit less what its payments hold.
create or replace function lms_ulbpay_balance(p_ulbid int, p_configtype int) returns numeric language sql stable as $$
    select coalesce((select sum(case when p_configtype = 1 then l.ulbaandoelimit else l.ulbieclimit end)
                       from ulblimitdetail l where l.ulbid = p_ulbid and l.status = 1 and l.isdelete = 0), 0)
         - coalesce((select sum(case when g.debitcredit = 'Debit' then g.amount else -g.amount end)
                       from aeoniecpaymentlimitledger g where g.ulbid = p_ulbid and g.configtype = p_configtype), 0)
$$;

-- ---------------------------------------------------------------------------------------------
-- Payees of a payment
-- ---------------------------------------------------------------------------------------------
create or replace function getpayeelist(p_cursor inout refcursor) language plpgsql as $$
begin
    open p_cursor for
        select p.payeeid as "payeeid", p.payeename as "payeename" from aeoandiecpayeemaster p
        where p.isdelete = 0 and p.payeestatus = 1 order by p.payeeid;
end $$;

-- The AOE/IEC payees of the kind (payeetype 'A & OE' or 'IEC') and the ULB's balance of that kind.
create or replace function getaeoiecpayeemaster(v_userid int, v_configtype text, v_selectedulbid int,
                                                v_cursor inout refcursor, v_cursor1 inout refcursor)
language plpgsql as $$
declare
    v_ulb int := coalesce(nullif(v_selectedulbid, 0), lms55_userulb(v_userid));
begin
    open v_cursor for
        select p.payeeid as "PAYEEID", p.payeename as "PAYEENAME", coalesce(p.jobcardnumber, '') as "JOBCARDNUMBER",
               coalesce(p.otherpayeetype, '') as "otherpayeetype"
        from aeoandiecpayeemaster p
        where p.isdelete = 0 and p.payeestatus = 1 and upper(coalesce(p.payeetype, '')) = upper(v_configtype)
        order by p.payeeid;
    open v_cursor1 for
        select lms_ulbpay_balance(v_ulb, case when v_configtype = 'A & OE' then 1 else 2 end) as "BalanceLimit";
end $$;

create or replace function getpayeeaccountlimit(v_userid int, v_configtype text, v_selectedulbid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_ulb int := coalesce(nullif(v_selectedulbid, 0), lms55_userulb(v_userid));
begin
    open v_cursor for
        select lms_ulbpay_balance(v_ulb, case when v_configtype = 'A & OE' then 1 else 2 end) as "BalanceLimit";
end $$;

-- ---------------------------------------------------------------------------------------------
-- The payments list, add, approval and execution (ADDAeoandIecPAYMENTSTRACKING)
-- ---------------------------------------------------------------------------------------------
create or replace function lms_ulbpay_rows(p_userid int)
returns table ("AeoandIecPaymentId" int, "ULBAccountId" int, "ConfigType" int, "ConfigId" int, "Payeename" text,
               "Remark" text, "Amount" numeric, "Status" text, "DEBITACCOUNTNUMBER" text, "DEBITACHNAME" text,
               "DEBITIFSC" text, "CREDITACCOUNTNUMBER" text, "CREDITIFSC" text, "CreatedDate" text, "CREDITACHNAME" text,
               "CREDITACHMOBILE" text, "STRUCTURETYPENAME" text, "MobileAuthentication" int, "TDS" numeric,
               "CGST" numeric, "SGST" numeric, "IGST" numeric, "SECDEP" numeric, "IT" numeric, "JOBCARDNUMBER" text,
               "userId" int, actionuserids text, isexecuted int, ulbid int)
language sql stable as $$
    select t.aeoandiecpaymentid, t.ulbaccountid, t.configtype, t.configid, coalesce(p.payeename, ''),
           coalesce(t.remark, ''), t.amount, t.status, coalesce(a.accountnumber, ''), coalesce(a.accountname, ''),
           coalesce(b.ifsccode, ''), coalesce(p.accountnumber, ''), coalesce(p.ifsccode, ''),
           to_char(t.createddate, 'DD-MM-YYYY HH24:MI:SS'), coalesce(p.payeename, ''), coalesce(p.mobilenumber, ''),
           lms_ulbpay_configname(t.configtype), t.mobileauthentication, t.tds, t.cgst, t.sgst, t.igst, t.secdep, t.it,
           coalesce(p.jobcardnumber, ''), t.userid, lms_wf_path('AOE and IEC Payments', t.aeoandiecpaymentid, 3707, p_userid),
           t.isexecuted, t.ulbid
    from aeoandiecpaymentstracking t
    left join aeoandiecpayeemaster p on p.payeeid = t.configid
    left join accountmaster a on a.accountid = t.ulbaccountid
    left join branchmaster b on b.branchid = a.branchid
$$;

create or replace function addaeoandiecpaymentstracking(
    p_paymentulbid int, p_ulbaccountid int, p_configtype int, p_configid int, p_amount numeric, p_remark text,
    p_userid int, p_action text, p_ids text, p_canusercreate int, p_filterconfigtype text, p_filteramount text,
    p_filterremark text, p_filterstatus text, p_pageno int, p_pagesize int, p_sortvalue text, p_tds numeric,
    p_it numeric, p_igst numeric, p_cgst numeric, p_sgst numeric, p_secdep numeric, p_mobileauthentication int,
    p_selectedulbid int, p_selectedchildulbid int,
    p_totalnoofrecords out int, p_lastinsertedidentity out int, p_cursor out refcursor)
language plpgsql as $$
declare
    v_err text := '';
    v_size int := greatest(coalesce(p_pagesize, 5), 1);
    v_page int := greatest(coalesce(p_pageno, 1), 1);
    v_ulb int := coalesce(nullif(p_selectedulbid, 0), lms55_userulb(p_userid));
begin
    p_lastinsertedidentity := 0;
    if p_action = 'add' then
        if coalesce(p_canusercreate, 0) <> 1 then
            v_err := 'You are not authorised to create a payment.';
        elsif coalesce(p_amount, 0) <= 0 then
            v_err := 'Amount must be greater than zero.';
        elsif coalesce(p_configtype, 0) not in (1, 2) then
            v_err := 'Select A & OE or IEC.';
        elsif not exists (select 1 from aeoandiecpayeemaster p where p.payeeid = p_configid and p.isdelete = 0) then
            v_err := 'Invalid payee.';
        elsif not exists (select 1 from accountmaster a where a.accountid = p_ulbaccountid) then
            v_err := 'Invalid debit account.';
        elsif coalesce(p_amount, 0) + coalesce(p_tds, 0) > lms_ulbpay_balance(v_ulb, p_configtype) then
            v_err := 'Amount exceeds the ' || lms_ulbpay_configname(p_configtype) || ' balance limit.';
        else
            insert into aeoandiecpaymentstracking (ulbaccountid, configtype, configid, amount, remark, userid, tds, it, igst,
                cgst, sgst, secdep, mobileauthentication, ulbid, childulbid)
            values (p_ulbaccountid, p_configtype, p_configid, p_amount, p_remark, p_userid, coalesce(p_tds, 0),
                coalesce(p_it, 0), coalesce(p_igst, 0), coalesce(p_cgst, 0), coalesce(p_sgst, 0), coalesce(p_secdep, 0),
                coalesce(p_mobileauthentication, 0), v_ulb, p_selectedchildulbid)
            returning aeoandiecpaymentid into p_lastinsertedidentity;
        end if;
    end if;

    create temporary table if not exists lms_ulbpay_sel (id int) on commit drop;
    delete from lms_ulbpay_sel;
    if p_action in ('ApproveReject', 'Execute') then
        insert into lms_ulbpay_sel select t.aeoandiecpaymentid from aeoandiecpaymentstracking t
        where t.aeoandiecpaymentid in (select lms_pay_ids(p_ids))
          and (p_action = 'ApproveReject' or (t.isexecuted = 0 and t.status = 'Approved'));
        if p_action = 'Execute' then
            update aeoandiecpaymentstracking t set isexecuted = 1, updatedby = p_userid, updateddate = localtimestamp
            where t.aeoandiecpaymentid in (select id from lms_ulbpay_sel);
        end if;
    else
        insert into lms_ulbpay_sel select t.aeoandiecpaymentid from aeoandiecpaymentstracking t
        where (v_ulb is null or t.ulbid = v_ulb)
          and (coalesce(p_selectedchildulbid, 0) = 0 or t.childulbid = p_selectedchildulbid)
          and (coalesce(p_paymentulbid, 0) = 0 or t.aeoandiecpaymentid = p_paymentulbid)
          and (coalesce(p_filterconfigtype, '') = '' or lms_ulbpay_configname(t.configtype) ilike '%' || p_filterconfigtype || '%')
          and (coalesce(p_filterstatus, '') = '' or t.status ilike '%' || p_filterstatus || '%')
          and (coalesce(p_filterremark, '') = '' or t.remark ilike '%' || p_filterremark || '%')
          and (coalesce(p_filteramount, '') = '' or t.amount::text like p_filteramount || '%');
    end if;
    select count(*) into p_totalnoofrecords from lms_ulbpay_sel;
    open p_cursor for
        select r.*, v_err as "ErrorMsg" from lms_ulbpay_rows(p_userid) r
        where r."AeoandIecPaymentId" in (select id from lms_ulbpay_sel)
        order by r."AeoandIecPaymentId" desc
        offset case when p_action in ('ApproveReject', 'Execute') then 0 else (v_page - 1) * v_size end
        limit case when p_action in ('ApproveReject', 'Execute') then null else v_size end;
end $$;

-- <rows><xmldata><AeoandIecPaymentId/>..<Status/><isExecuted/>..<approvedRejected/><RejectionRemark/><UpdatedBy/></xmldata></rows>
create or replace function updateaeoandiecpaymentstracking(p_xmldata text) returns void language plpgsql as $$
begin
    update aeoandiecpaymentstracking p
       set status = coalesce(x.status, ''), approvedrejected = coalesce(x.approvedrejected, 0),
           rejectionremark = coalesce(nullif(x.rejectionremark, ''), p.rejectionremark),
           updatedby = lms_int(x.updatedby), updateddate = localtimestamp
    from xmltable('/rows/xmldata' passing xmlparse(document p_xmldata)
                  columns id int path 'AeoandIecPaymentId', status text path 'Status',
                          approvedrejected int path 'approvedRejected', rejectionremark text path 'RejectionRemark',
                          updatedby text path 'UpdatedBy') x
    where p.aeoandiecpaymentid = x.id;
end $$;

create or replace function adjustlimitanoenicepayments(p_userid int, p_pid int, p_debitcredit text, p_amount numeric,
                                                       p_configtype int)
returns void language plpgsql as $$
begin
    insert into aeoniecpaymentlimitledger (userid, paymentid, debitcredit, amount, configtype, ulbid)
    values (p_userid, p_pid, p_debitcredit, p_amount, p_configtype,
            coalesce((select t.ulbid from aeoandiecpaymentstracking t where t.aeoandiecpaymentid = p_pid), lms55_userulb(p_userid)));
end $$;

create or replace function addtoaeoniectransactionqueue(p_xmldata text) returns void language plpgsql as $$
begin
    perform addtotransactionqueue(p_xmldata);
end $$;

-- =============================================================================================
-- Admin-expense payments (api/AdminExpensePaymentApi): payments from an SNA account to an approved
-- payee (payeemaster, db/50_payees.sql), approved through the workflow of module
-- 'Monitoring and Supervision Payments'. adminexpenselimitledger: what the payments hold of the
-- admin-expense limit (the admin configuration's percentage of the approved sanctions).
-- =============================================================================================
create table if not exists adminexpensepaymentstracking (
    adminexpensepaymentid serial primary key,
    snaaccountid          int,
    payeeid               int,
    amount                numeric(20, 2) not null default 0,
    remark                varchar(500),
    userid                int,
    tds                   numeric(20, 2) not null default 0,
    it                    numeric(20, 2) not null default 0,
    igst                  numeric(20, 2) not null default 0,
    cgst                  numeric(20, 2) not null default 0,
    sgst                  numeric(20, 2) not null default 0,
    secdep                numeric(20, 2) not null default 0,
    mobileauthentication  int not null default 0,
    status                varchar(200) not null default '',
    isexecuted            int not null default 0,
    approvedrejected      int not null default 0,
    rejectionremark       varchar(500),
    createddate           timestamp not null default localtimestamp,
    updatedby             int,
    updateddate           timestamp
);

create table if not exists adminexpenselimitledger (
    id           serial primary key,
    userid       int,
    paymentid    bigint,
    debitcredit  varchar(10),
    amount       numeric(20, 2),
    snaaccountid int,
    createddate  timestamp not null default localtimestamp
);

create or replace function lms_ulbpay_adminbalance() returns numeric language sql stable as $$
    select round(coalesce((select sum(s.sanctionamt) from budgetsanction s where s.status = 1), 0)
                 * (select adminexpense from lms55_adminconfig()) / 100, 2)
         - coalesce((select sum(case when g.debitcredit = 'Debit' then g.amount else -g.amount end)
                       from adminexpenselimitledger g), 0)
$$;

-- The SNA accounts (accountmaster.sna '1') of the user's customer (every one for a bank user).
create or replace function getsnauser(p_userid text, v_cursor inout refcursor, v_cursor1 inout refcursor)
language plpgsql as $$
declare
    v_cust int := coalesce(lms_usercustomer(coalesce(lms_int(p_userid), 0)), 0);
begin
    open v_cursor for
        select a.accountid as "AccountId", a.accountname as "AccountName", a.accountnumber as "Accountnumber",
               coalesce(a.accountstatus, 0) as "ACCOUNTSTATUS"
        from accountmaster a
        where a.sna = '1' and (v_cust = 0 or a.customerid = v_cust) order by a.accountid;
    open v_cursor1 for select lms_ulbpay_adminbalance() as "BalanceLimit";
end $$;

create or replace function getadminexpensepayee(p_cursor inout refcursor) language plpgsql as $$
begin
    open p_cursor for
        select p.payeeid as "PayeeId", p.payeename as "PayeeName", coalesce(p.payeetype, '') as "PayeeType",
               coalesce(p.jobcardnumber, '') as "JobCardNumber"
        from payeemaster p where p.isdelete = 0 and p.payeestatus = 1 order by p.payeeid;
end $$;

create or replace function lms_ulbpay_adminrows(p_userid int)
returns table ("AdminExpensePaymentId" int, "SNAAccount" int, "Remark" text, "PayeeId" int, "Amount" numeric,
               "isExecuted" int, "userId" int, "PayeeName" text, "DEBITACCOUNTNUMBER" text, "DEBITACHNAME" text,
               "DEBITIFSC" text, "CREDITACCOUNTNUMBER" text, "CREDITIFSC" text, "CREDITACHNAME" text,
               "CREDITACHMOBILE" text, "STRUCTURETYPENAME" text, "CREATEDDATE" text, "MobileAuthentication" int,
               actionuserids text, status text, "TDS" numeric, "IT" numeric, "CGST" numeric, "SGST" numeric,
               "IGST" numeric, "SECDEP" numeric, "JobCardNumber" text)
language sql stable as $$
    select t.adminexpensepaymentid, t.snaaccountid, coalesce(t.remark, ''), t.payeeid, t.amount, t.isexecuted, t.userid,
           p.payeename, coalesce(a.accountnumber, ''), coalesce(a.accountname, ''), coalesce(b.ifsccode, ''),
           coalesce(p.accountnumber, ''), coalesce(p.ifsccode, ''), coalesce(p.payeename, ''),
           coalesce(p.mobilenumber, ''), 'Admin Expense'::text, to_char(t.createddate, 'DD-MM-YYYY HH24:MI:SS'),
           t.mobileauthentication, lms_wf_path('Monitoring and Supervision Payments', t.adminexpensepaymentid, 0, p_userid),
           t.status, t.tds, t.it, t.cgst, t.sgst, t.igst, t.secdep, coalesce(p.jobcardnumber, '')
    from adminexpensepaymentstracking t
    left join payeemaster p on p.payeeid = t.payeeid
    left join accountmaster a on a.accountid = t.snaaccountid
    left join branchmaster b on b.branchid = a.branchid
$$;

create or replace function addadminexpensepaymentstracking(
    p_snaaccountid int, p_payeeid int, p_amount numeric, p_userid int, p_remark text, p_action text, p_ids text,
    p_adminexpensepaymentid int, p_canusercreate int, p_lastinsertedidentity out int, p_sortvalue text,
    p_filteramount text, p_filterpayee text, p_filterremark text, p_filterstatus text, p_pageno int, p_pagesize int,
    p_tds numeric, p_it numeric, p_igst numeric, p_cgst numeric, p_sgst numeric, p_secdep numeric,
    p_mobileauthentication int, p_totalnoofrecords out int, p_cursor out refcursor)
language plpgsql as $$
declare
    v_err text := '';
    v_size int := greatest(coalesce(p_pagesize, 5), 1);
    v_page int := greatest(coalesce(p_pageno, 1), 1);
begin
    p_lastinsertedidentity := 0;
    if p_action = 'add' then
        if coalesce(p_canusercreate, 0) <> 1 then
            v_err := 'You are not authorised to create a payment.';
        elsif coalesce(p_amount, 0) <= 0 then
            v_err := 'Amount must be greater than zero.';
        elsif not exists (select 1 from payeemaster p where p.payeeid = p_payeeid and p.isdelete = 0) then
            v_err := 'Invalid payee.';
        elsif not exists (select 1 from accountmaster a where a.accountid = p_snaaccountid) then
            v_err := 'Invalid SNA account.';
        else
            insert into adminexpensepaymentstracking (snaaccountid, payeeid, amount, remark, userid, tds, it, igst, cgst, sgst,
                secdep, mobileauthentication)
            values (p_snaaccountid, p_payeeid, p_amount, p_remark, p_userid, coalesce(p_tds, 0), coalesce(p_it, 0),
                coalesce(p_igst, 0), coalesce(p_cgst, 0), coalesce(p_sgst, 0), coalesce(p_secdep, 0),
                coalesce(p_mobileauthentication, 0))
            returning adminexpensepaymentid into p_lastinsertedidentity;
        end if;
    end if;

    create temporary table if not exists lms_ulbpay_adminsel (id int) on commit drop;
    delete from lms_ulbpay_adminsel;
    if p_action in ('ApproveReject', 'Execute') then
        insert into lms_ulbpay_adminsel select t.adminexpensepaymentid from adminexpensepaymentstracking t
        where t.adminexpensepaymentid in (select lms_pay_ids(p_ids))
          and (p_action = 'ApproveReject' or (t.isexecuted = 0 and t.status = 'Approved'));
        if p_action = 'Execute' then
            update adminexpensepaymentstracking t set isexecuted = 1, updatedby = p_userid, updateddate = localtimestamp
            where t.adminexpensepaymentid in (select id from lms_ulbpay_adminsel);
        end if;
    else
        insert into lms_ulbpay_adminsel select t.adminexpensepaymentid from adminexpensepaymentstracking t
        left join payeemaster p on p.payeeid = t.payeeid
        where (coalesce(p_snaaccountid, 0) = 0 or t.snaaccountid = p_snaaccountid)
          and (coalesce(p_adminexpensepaymentid, 0) = 0 or t.adminexpensepaymentid = p_adminexpensepaymentid)
          and (coalesce(p_filterstatus, '') = '' or t.status ilike '%' || p_filterstatus || '%')
          and (coalesce(p_filterremark, '') = '' or t.remark ilike '%' || p_filterremark || '%')
          and (coalesce(p_filteramount, '') = '' or t.amount::text like p_filteramount || '%');
    end if;
    select count(*) into p_totalnoofrecords from lms_ulbpay_adminsel;
    open p_cursor for
        select r.*, v_err as "ErrorMsg" from lms_ulbpay_adminrows(p_userid) r
        where r."AdminExpensePaymentId" in (select id from lms_ulbpay_adminsel)
        order by r."AdminExpensePaymentId" desc
        offset case when p_action in ('ApproveReject', 'Execute') then 0 else (v_page - 1) * v_size end
        limit case when p_action in ('ApproveReject', 'Execute') then null else v_size end;
end $$;

create or replace function updateadminexpensepaymentstracking(p_xmldata text) returns void language plpgsql as $$
begin
    update adminexpensepaymentstracking p
       set status = coalesce(x.status, ''), approvedrejected = coalesce(x.approvedrejected, 0),
           rejectionremark = coalesce(nullif(x.rejectionremark, ''), p.rejectionremark),
           updatedby = lms_int(x.updatedby), updateddate = localtimestamp
    from xmltable('/rows/xmldata' passing xmlparse(document p_xmldata)
                  columns id int path 'AdminExpensePaymentId', status text path 'Status',
                          approvedrejected int path 'approvedRejected', rejectionremark text path 'RejectionRemark',
                          updatedby text path 'UpdatedBy') x
    where p.adminexpensepaymentid = x.id;
end $$;

create or replace function adjustlimitadminexpensespayments(p_userid int, p_pid int, p_debitcredit text, p_amount numeric,
                                                            p_ulbaccountid int)
returns void language plpgsql as $$
begin
    insert into adminexpenselimitledger (userid, paymentid, debitcredit, amount, snaaccountid)
    values (p_userid, p_pid, p_debitcredit, p_amount, p_ulbaccountid);
end $$;

create or replace function addtoadminexpensetransactionqueue(p_xmldata text) returns void language plpgsql as $$
begin
    perform addtotransactionqueue(p_xmldata);
end $$;

-- =============================================================================================
-- The payment cashbook (api/PaymentCashbookApi): the Dr/Cr entries of an account (cashbooktracking),
-- added one by one (GetCashbook, Action 'add') or uploaded from a file (UDPUploadCashbook).
-- =============================================================================================
create table if not exists cashbooktracking (
    cashbooktrackingid          serial primary key,
    drcr                        varchar(10),
    debitaccountid              int,
    creditaccountid             int,
    creditaccountnumber         text,
    amount                      numeric(20, 2) not null default 0,
    comments                    varchar(500),
    structureid                 int,
    userid                      int,
    batchid                     bigint not null default 0,
    customerid                  bigint,
    addhoqcrditacifsc           varchar(20),
    addhoqcrditacname           text,
    addhoqcrditaccode           varchar(50),
    addhoqcrditacaddress        varchar(500),
    addhoqcrditacemailid        varchar(200),
    debitisnotionalpoolaccount  varchar(5),
    debitmappedaccountid        varchar(20),
    creditisnotionalpoolaccount varchar(5),
    creditmappedaccountid       varchar(20),
    isexecuted                  int not null default 0,
    status                      varchar(200) not null default '',
    transactionid               varchar(100),
    revieweddate                timestamp not null default localtimestamp,
    createddate                 timestamp not null default localtimestamp
);

create or replace function addcashbooktracking(
    p_drcr text, p_debitaccountid int, p_creditaccountid int, p_creditaccountnumber text, p_amount numeric,
    p_comments text, p_structureid int, p_userid int, p_batchid int, p_action text, p_cashbooktrackingid int,
    p_customerid bigint, p_pageno int, p_pagesize int, p_sortvalue text, p_filtercustomer text,
    p_filterdebitaccountnumber text, p_filtercustomeraccountnumber text, p_filtercreditaccountnumber text,
    p_filteramount text, p_filtertype text, p_filtercomments text, p_filterstatus text, p_filterrefno text,
    p_ids text, p_addhoqcrditacifsc text, p_addhoqcrditacname text, p_addhoqcrditaccode text,
    p_addhoqcrditacaddress text, p_addhoqcrditacemailid text, p_debitisnotionalpoolaccount text,
    p_debitmappedaccountid text, p_creditisnotionalpoolaccount text, p_creditmappedaccountid text, p_pageno2 int,
    p_totalnoofrecords out int, p_lastinsertedidentity out int, p_cursor out refcursor)
language plpgsql as $$
declare
    v_size int := greatest(coalesce(p_pagesize, 5), 1);
    v_page int := greatest(coalesce(p_pageno, 1), 1);
begin
    p_lastinsertedidentity := 0;
    if p_action = 'add' and coalesce(p_amount, 0) > 0
       and exists (select 1 from accountmaster a where a.accountid = p_debitaccountid) then
        insert into cashbooktracking (drcr, debitaccountid, creditaccountid, creditaccountnumber, amount, comments, structureid,
            userid, batchid, customerid, addhoqcrditacifsc, addhoqcrditacname, addhoqcrditaccode, addhoqcrditacaddress,
            addhoqcrditacemailid, debitisnotionalpoolaccount, debitmappedaccountid, creditisnotionalpoolaccount,
            creditmappedaccountid)
        values (p_drcr, p_debitaccountid, nullif(p_creditaccountid, 0), p_creditaccountnumber, p_amount, p_comments,
            p_structureid, p_userid, coalesce(p_batchid, 0),
            coalesce(nullif(p_customerid, 0), (select a.customerid from accountmaster a where a.accountid = p_debitaccountid)),
            p_addhoqcrditacifsc, p_addhoqcrditacname, p_addhoqcrditaccode, p_addhoqcrditacaddress, p_addhoqcrditacemailid,
            p_debitisnotionalpoolaccount, p_debitmappedaccountid, p_creditisnotionalpoolaccount, p_creditmappedaccountid)
        returning cashbooktrackingid into p_lastinsertedidentity;
    end if;
    create temporary table if not exists lms_ulbpay_cashsel (id int) on commit drop;
    delete from lms_ulbpay_cashsel;
    insert into lms_ulbpay_cashsel
    select t.cashbooktrackingid from cashbooktracking t
    left join customermaster c on c.custpkid = t.customerid
    where (coalesce(p_customerid, 0) = 0 or t.customerid = p_customerid)
      and (coalesce(p_debitaccountid, 0) = 0 or p_action = 'add' or t.debitaccountid = p_debitaccountid)
      and (coalesce(p_cashbooktrackingid, 0) = 0 or t.cashbooktrackingid = p_cashbooktrackingid)
      and (coalesce(p_ids, '') in ('', '-1') or t.cashbooktrackingid in (select lms_pay_ids(p_ids)))
      and (coalesce(p_filtercustomer, '') = '' or c.customername ilike '%' || p_filtercustomer || '%')
      and (coalesce(p_filtertype, '') = '' or t.drcr ilike p_filtertype || '%')
      and (coalesce(p_filtercomments, '') = '' or t.comments ilike '%' || p_filtercomments || '%')
      and (coalesce(p_filterstatus, '') = '' or t.status ilike '%' || p_filterstatus || '%')
      and (coalesce(p_filteramount, '') = '' or t.amount::text like p_filteramount || '%');
    select count(*) into p_totalnoofrecords from lms_ulbpay_cashsel;
    open p_cursor for
        select t.cashbooktrackingid as "CashbookTrackingId", t.debitaccountid as "DebitAccountId",
               t.creditaccountid as "CreditAccountId", coalesce(d.accountname, '') as "DebitACHName",
               coalesce(d.accountnumber, '') as "DebitAccountNumber",
               coalesce(cr.accountname, t.addhoqcrditacname, '') as "CreditACHName",
               coalesce(cr.accountnumber, t.creditaccountnumber, '') as "CreditAccountNumber",
               coalesce(t.comments, '') as "Comments", t.amount as "Amount", t.isexecuted as "isExecuted",
               t.userid as "userId", coalesce(b.ifsccode, '') as "DebitIFSC", coalesce(d.bankname, b.bankname, '') as "DebitBankName",
               coalesce(t.customerid, 0) as "CustomerId", coalesce(c.customername, '') as "CustomerName",
               coalesce(d.currentbalance, 0) as "DebitAccountBalance", coalesce(t.drcr, '') as "DRCR",
               t.revieweddate as "REVIEWEDDATE"
        from cashbooktracking t
        left join accountmaster d on d.accountid = t.debitaccountid
        left join branchmaster b on b.branchid = d.branchid
        left join accountmaster cr on cr.accountid = t.creditaccountid
        left join customermaster c on c.custpkid = t.customerid
        where t.cashbooktrackingid in (select id from lms_ulbpay_cashsel)
        order by t.cashbooktrackingid desc
        offset (v_page - 1) * v_size limit v_size;
end $$;

-- The active accounts a user may keep a cashbook for (his customer's; a bank user's: all).
create or replace function getaccountnumbersnotinalpooling(p_userid int) returns setof refcursor language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select a."AccountId", a."AccountNumber", a."BankName", a."IFSC", a."ACHName", a."ACHMobile", a."CustomerName",
               a."IsNotionalPoolAccount", a."MappedAccountId", coalesce(m.pfmsaccounttype, '') as "pfmsaccounttype",
               a.accounttype as "ACCOUNTTYPE"
        from lms_pay_accounts(coalesce(lms_usercustomer(p_userid), 0)) a
        join accountmaster m on m.accountid = a."AccountId";
    return next c;
end $$;

-- =============================================================================================
-- PPA verification (api/PPAVerification): the batches of PPA transactions received for
-- verification (ppatransactions, filled by the bank's feed: no job of the API makes them), their
-- approval status (P received, BM submitted by the maker, then the checker's status), and the
-- office orders uploaded for a batch (ppaofficeorder; the latest one counts).
-- =============================================================================================
create table if not exists ppatransactions (
    id                  serial primary key,
    batchnumber         varchar(100) not null,
    debitamount         numeric(20, 2) not null default 0,
    cpsmscredittran     varchar(100),
    creditaccountnumber varchar(100),
    creditaccountname   varchar(200),
    creditifsc          varchar(20),
    pmtmtd              varchar(20),
    debitstatus         varchar(50),
    makerid             varchar(50),
    approvalstatus      varchar(20) not null default 'P',
    approvedby          int,
    approveddate        timestamp,
    createdate          timestamp not null default localtimestamp
);
create index if not exists ppatransactions_batch_idx on ppatransactions (batchnumber);

create table if not exists ppaofficeorder (
    id                 serial primary key,
    batchid            varchar(100),
    lettername         varchar(500),
    originallettername varchar(500),
    filepath           varchar(1000),
    uploadedby         int,
    islatest           int not null default 1,
    createdby          int,
    createddate        timestamp not null default localtimestamp
);

-- The batches still waiting for a decision.
create or replace function getdistinctbatchnumber(v_userid int) returns setof refcursor language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select distinct t.batchnumber as "batchnumber" from ppatransactions t
        where t.approvalstatus in ('P', 'BM') order by t.batchnumber;
    return next c;
end $$;

create or replace function getppatransactionsforverification(v_batchid text, v_userid int) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select t.id as "ID", t.batchnumber, t.debitamount, coalesce(t.cpsmscredittran, '') as cpsmscredittran,
               coalesce(t.creditaccountnumber, '') as creditaccountnumber, coalesce(t.creditaccountname, '') as creditaccountname,
               coalesce(t.creditifsc, '') as creditifsc, coalesce(t.pmtmtd, '') as pmtmtd,
               to_char(t.createdate, 'DD-MM-YYYY HH24:MI:SS') as createdate,
               coalesce(t.debitstatus, t.approvalstatus) as debitstatus, coalesce(t.makerid, '') as makerid
        from ppatransactions t
        where t.batchnumber = v_batchid and t.approvalstatus in ('P', 'BM')
        order by t.id;
    return next c;
end $$;

-- <PPAVerification><Rows><ppaId/><approvalStatus/></Rows>...</PPAVerification>
create or replace function approveppaverificationstatus(p_ids text, p_userid int) returns void language plpgsql as $$
begin
    update ppatransactions t
       set approvalstatus = x.status, approvedby = p_userid, approveddate = localtimestamp
    from xmltable('/PPAVerification/Rows' passing xmlparse(document p_ids)
                  columns id int path 'ppaId', status text path 'approvalStatus') x
    where t.id = x.id and coalesce(x.status, '') <> '';
end $$;

create or replace function saveofficeorderdetails(v_lettername text, v_origlettername text, v_uid int, v_batchid text,
                                                  v_filepath text, v_createdby int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_id int;
begin
    update ppaofficeorder set islatest = 0 where batchid = v_batchid;
    insert into ppaofficeorder (batchid, lettername, originallettername, filepath, uploadedby, createdby)
    values (v_batchid, v_lettername, v_origlettername, v_filepath, v_uid, v_createdby) returning id into v_id;
    open v_cursor for
        select o.originallettername as "ORIGINALLETTERNAME", o.filepath as "FILEPATH", o.islatest as "ISLATEST",
               'Office order uploaded successfully' as "msg"
        from ppaofficeorder o where o.id = v_id;
end $$;

create or replace function getppaofficeorderfilebybatchid(v_batchid text, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select o.originallettername as "ORIGINALLETTERNAME", o.filepath as "FILEPATH", o.islatest as "ISLATEST"
        from ppaofficeorder o where o.batchid = v_batchid order by o.islatest desc, o.id desc;
end $$;

-- =============================================================================================
-- The approval OTP of an A & OE / IEC or an admin-expense payment: the payments' OTP table
-- (paymentotp, db/60_payments.sql); the second cursor tells whether the payment asks for it.
-- =============================================================================================
create or replace function generateaoeniecpaymentotp(p_userid text, p_mobilenumber text, p_msg text, p_otp text,
    p_paymentid text, v_verifyimportotp text, v_encryptotpnumber text, v_encryptmobilenumber text, v_cursor inout refcursor)
language plpgsql as $$
begin
    select g.v_cursor into v_cursor from generatepaymentotp(p_userid, p_mobilenumber, p_msg, p_otp, p_paymentid,
        v_verifyimportotp, v_encryptotpnumber, v_encryptmobilenumber, v_cursor) g;
end $$;

create or replace function generateadminexpensepaymentotp(p_userid text, p_mobilenumber text, p_msg text, p_otp text,
    p_paymentid text, v_verifyimportotp text, v_encryptotpnumber text, v_encryptmobilenumber text, v_cursor inout refcursor)
language plpgsql as $$
begin
    select g.v_cursor into v_cursor from generatepaymentotp(p_userid, p_mobilenumber, p_msg, p_otp, p_paymentid,
        v_verifyimportotp, v_encryptotpnumber, v_encryptmobilenumber, v_cursor) g;
end $$;

create or replace function lms_ulbpay_lastotp(p_userid int, p_mobilenumber text, p_paymentid text)
returns table ("OTP" text, "USERID" int, "MOBILE_NO" text, "CREATION_DATE" timestamp, "OTP_CREATION_DATE" timestamp)
language sql stable as $$
    select o.otp, o.userid, o.mobile_no, o.creation_date, o.creation_date from paymentotp o
    where o.userid = p_userid and o.mobile_no = p_mobilenumber and o.paymentid = p_paymentid
    order by o.id desc limit 1
$$;

create or replace function verifyaoeniecpaymentotp(v_userid int, v_mobilenumber text, v_paymentid text, v_verifyimportotp text,
    v_cursor inout refcursor, v_cursor1 inout refcursor) language plpgsql as $$
begin
    open v_cursor for select * from lms_ulbpay_lastotp(v_userid, v_mobilenumber, v_paymentid);
    open v_cursor1 for
        select p.mobileauthentication as "MobileAuthentication" from aeoandiecpaymentstracking p
        where p.aeoandiecpaymentid::text = btrim(v_paymentid) and coalesce(v_verifyimportotp, '') not in ('1', 'true', 'True');
end $$;

create or replace function verifyadminexppaymentotp(v_userid int, v_mobilenumber text, v_paymentid text, v_verifyimportotp text,
    v_cursor inout refcursor, v_cursor1 inout refcursor) language plpgsql as $$
begin
    open v_cursor for select * from lms_ulbpay_lastotp(v_userid, v_mobilenumber, v_paymentid);
    open v_cursor1 for
        select p.mobileauthentication as "MobileAuthentication" from adminexpensepaymentstracking p
        where p.adminexpensepaymentid::text = btrim(v_paymentid) and coalesce(v_verifyimportotp, '') not in ('1', 'true', 'True');
end $$;

-- Whether an active budget of the current financial year is there to pay from.
create or replace function checkbudgetmasterdata(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select case when exists (select 1 from budgetmaster b join financialyearmaster f on f.name = b.financialyear
                                  where f.iscurrentfy = 1 and b.status = 1 and b.isdelete = 0)
                    then 'Budget is available' else 'Budget is not configured for the current financial year' end as "message";
end $$;

-- =============================================================================================
-- cashbook upload and LGD codes
-- The cashbook file (api/PaymentCashbookApi: PostFile, GetAndInsertImportFileData, then
-- UploadHolidayFromService with the rows that the page read from the file): UDPUploadCashbook
-- makes one executed cashbook entry of each row. The LGD loads of the Mivivo class
-- (Models/PaymentULBModel.cs, through clsDatabase) store MIVIVO's state, district, block and
-- panchayat codes in the LGD tables of the customers' and beneficiaries' areas, as UpdateLGDCode does.
-- =============================================================================================
alter table cashbooktracking add column if not exists parentaccounttype varchar(50);
alter table cashbooktracking add column if not exists particular        varchar(500);
alter table cashbooktracking add column if not exists paymentdate       date;
alter table cashbooktracking add column if not exists paymentmode       varchar(50);

-- The rows the caller checked (every field given, the date dd-MM-yyyy) become cashbook entries of
-- their parent account, executed on the row's date, the head account as the credit side. A row is
-- skipped when its parent account is not an active account of the user's customer (a bank user:
-- any customer's), its amount is no number above 0, its type is neither debit nor credit, or its
-- transaction ID is in that account's cashbook already. Answers the count of entries made as msg.
create or replace function udpuploadcashbook(v_uploadcadhbook text, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    r record;
    v_n int := 0;
    v_account int;
    v_customer int;
    v_drcr text;
    v_amount numeric;
begin
    for r in
        select btrim(x.parentacno) as parentacno, btrim(x.parentactype) as parentactype, btrim(x.headacno) as headacno,
               btrim(x.particular) as particular, btrim(x.transactionid) as transactionid,
               btrim(x.paymentdate) as paymentdate, btrim(x.paymentmode) as paymentmode,
               upper(btrim(x.paymenttype)) as paymenttype, btrim(x.remarks) as remarks, btrim(x.amount) as amount
        from xmltable('/UploadCashbook/Rows' passing xmlparse(document v_uploadcadhbook)
                      columns parentacno text path 'PARENTACNO', parentactype text path 'PARENTACTYPE',
                              headacno text path 'HEADACNO', particular text path 'PARTICULAR',
                              transactionid text path 'TRANSACTIONID', paymentdate text path 'PAYMENTDATE',
                              paymentmode text path 'PAYMENTMODE', paymenttype text path 'PAYMENTTYPE',
                              remarks text path 'REMARKS', amount text path 'AMOUNT') x
    loop
        select a."AccountId", a.customerid into v_account, v_customer
          from lms_pay_accounts(lms_usercustomer(v_userid)) a
         where a."AccountNumber" = lms_encrypt(r.parentacno)
         limit 1;
        v_drcr := case when r.paymenttype in ('DR', 'DEBIT') then 'Dr' when r.paymenttype in ('CR', 'CREDIT') then 'Cr' end;
        v_amount := case when r.amount ~ '^[0-9]+(\.[0-9]+)?$' then r.amount::numeric end;
        continue when v_account is null or v_drcr is null or coalesce(v_amount, 0) <= 0
                   or exists (select 1 from cashbooktracking t
                               where t.debitaccountid = v_account and t.transactionid = r.transactionid);
        insert into cashbooktracking (drcr, debitaccountid, creditaccountid, creditaccountnumber, amount, comments,
               userid, customerid, isexecuted, status, transactionid, revieweddate, parentaccounttype, particular,
               paymentdate, paymentmode)
        values (v_drcr, v_account,
               (select h.accountid from accountmaster h where h.accountnumber = lms_encrypt(r.headacno) order by h.accountid limit 1),
               lms_encrypt(r.headacno), v_amount, r.remarks, v_userid, v_customer, 1, 'Uploaded', r.transactionid,
               to_date(r.paymentdate, 'DD-MM-YYYY'), r.parentactype, r.particular, to_date(r.paymentdate, 'DD-MM-YYYY'),
               r.paymentmode);
        v_n := v_n + 1;
    end loop;
    open v_cursor for select v_n as "msg";
end $$;

-- adjustments (api/AdjustmentPaymentApi)
-- =============================================================================================
-- An adjustment file (PaymentAdjustmentOrclBAL) names returned transfers of one payment type
-- (1 project payments, 2 A & OE / IEC payments, 3 admin-expense payments): per row the old UTR
-- that the bank gave the transfer, the new UTR of its return, a remark, and the status the
-- payment takes (the code sends Failed). The upload (paymentadjustmentfile) is Uploaded, then
-- Processed, or Failed with its error file; its rows are kept in paymentadjustment. A checker
-- approves (approvedrejected 1) or rejects (2) a processed file once. Approval records each
-- return on transactionqueue as module 'adjustment' (from the payee's account back to the
-- debit account, the new UTR, status S: the bank made the return) and gives the payment the
-- row's status.
-- =============================================================================================
create table if not exists paymentadjustmentfile (
    id               serial primary key,
    filename         varchar(300) not null,
    paymenttype      varchar(20),
    status           varchar(50) not null default 'Uploaded',
    rowcount         int not null default 0,
    errorfile        varchar(500),
    approvedrejected int not null default 0,
    rejectionremark  varchar(500),
    createdby        int,
    createddate      timestamp not null default localtimestamp,
    updatedby        int,
    updateddate      timestamp not null default localtimestamp
);

create table if not exists paymentadjustment (
    id                 serial primary key,
    importid           int not null,
    paymenttype        int not null,
    oldutr             varchar(100) not null,
    newutr             varchar(100) not null,
    status             varchar(50) not null,
    remark             varchar(500),
    transactionqueueid bigint,             -- the returned transfer
    reversalqueueid    bigint,             -- the return on the queue, once approved
    createdby          int,
    createddate        timestamp not null default localtimestamp
);
create index if not exists paymentadjustment_import_idx on paymentadjustment (importid);

-- The queue modules of a payment type (1, 2, 3 or its name).
create or replace function lms_adj_modules(p text) returns text[] language sql immutable as $$
    select case upper(coalesce(trim(p), ''))
                when '1' then array['payments'] when 'PROJECT' then array['payments']
                when '2' then array['aeoniec', 'aeo and iec payments', 'aoe and iec payments']
                when 'AEOIEC' then array['aeoniec', 'aeo and iec payments', 'aoe and iec payments']
                when '3' then array['adminexpense', 'admin expense payments', 'monitoring and supervision payments']
                when 'ADMIN' then array['adminexpense', 'admin expense payments', 'monitoring and supervision payments']
                else array[]::text[] end
$$;

-- The successful transfer of a payment type that the bank gave this UTR.
create or replace function lms_adj_transfer(p_modules text[], p_utr text) returns bigint language sql stable as $$
    select q.transactionqueueid from transactionqueue q
    where lower(q.modulename) = any (p_modules) and q.status = 'S' and p_utr in (q.utrno, q.tranrefno)
    order by q.transactionqueueid desc limit 1
$$;

-- UTRs that an adjustment still waiting or approved carries.
create or replace function lms_adj_live(p_old boolean) returns setof text language sql stable as $$
    select case when p_old then a.oldutr else a.newutr end
    from paymentadjustment a join paymentadjustmentfile f on f.id = a.importid
    where f.status = 'Processed' and f.approvedrejected in (0, 1)
$$;

-- The file's row: inserted when p_id is 0, else its status, error file and row count updated.
create or replace function sp_insert_import_adjustment(p_id int, p_filename text, p_status text, p_created_by text,
    p_updated_by text, p_count_value int, p_mastername text, p_errorfile text, p_approvereject int, p_importid out int)
language plpgsql as $$
begin
    if coalesce(btrim(p_filename), '') = '' then
        p_importid := 0;
    elsif coalesce(p_id, 0) = 0 then
        insert into paymentadjustmentfile (filename, paymenttype, status, rowcount, errorfile, approvedrejected, createdby, updatedby)
        values (p_filename, p_mastername, coalesce(p_status, 'Uploaded'), coalesce(p_count_value, 0), p_errorfile,
                coalesce(p_approvereject, 0), lms_int(p_created_by), lms_int(p_updated_by))
        returning id into p_importid;
    else
        update paymentadjustmentfile
           set status = coalesce(p_status, status), paymenttype = coalesce(p_mastername, paymenttype),
               rowcount = coalesce(p_count_value, rowcount), errorfile = coalesce(p_errorfile, errorfile),
               updatedby = coalesce(lms_int(p_updated_by), updatedby), updateddate = localtimestamp
         where id = p_id
        returning id into p_importid;
    end if;
end $$;

-- VALIDATEUTRNUMBER: of the comma-separated UTRs, the new ones known already (a transfer's or an
-- adjustment's), the old ones of no successful transfer of the payment type, and the old ones
-- that an adjustment carries already.
create or replace function validateutrnumber(p_utr text, p_oldutr text, p_paymenttype text, p_invalidoldutr inout refcursor)
language plpgsql as $$
begin
    open p_invalidoldutr for
        select (select string_agg(u, ',') from unnest(string_to_array(p_utr, ',')) u
                where exists (select 1 from transactionqueue q where u in (q.utrno, q.tranrefno))
                   or u in (select lms_adj_live(false))) as "NEWINVALIDUTR",
               (select string_agg(u, ',') from unnest(string_to_array(p_oldutr, ',')) u
                where lms_adj_transfer(lms_adj_modules(p_paymenttype), u) is null) as "OLDINVALIDUTR",
               (select string_agg(u, ',') from unnest(string_to_array(p_oldutr, ',')) u
                where u in (select lms_adj_live(true))) as "UTREXISTINPAYMENT";
end $$;

-- The rows of a checked file: <rows><xmldata><OldUtr/><NewUtr/><Status/><Remark/></xmldata></rows>.
create or replace function insertbulkadjustment(p_xmldata text, p_paymenttype int, p_totalrows int, p_fileid int, p_userid int)
returns setof refcursor language plpgsql as $$
declare
    c refcursor;
begin
    insert into paymentadjustment (importid, paymenttype, oldutr, newutr, status, remark, transactionqueueid, createdby)
    select p_fileid, p_paymenttype, trim(x.oldutr), trim(x.newutr), coalesce(nullif(trim(x.status), ''), 'Failed'), x.remark,
           lms_adj_transfer(lms_adj_modules(p_paymenttype::text), trim(x.oldutr)), p_userid
    from xmltable('/rows/xmldata' passing xmlparse(document p_xmldata)
                  columns oldutr text path 'OldUtr', newutr text path 'NewUtr', status text path 'Status', remark text path 'Remark') x;
    update paymentadjustmentfile
       set status = 'Processed', rowcount = p_totalrows, paymenttype = coalesce(paymenttype, p_paymenttype::text),
           updatedby = p_userid, updateddate = localtimestamp
     where id = p_fileid;
    open c for select count(*)::int as "Inserted" from paymentadjustment where importid = p_fileid;
    return next c;
end $$;

-- The user's customer's adjustment files (a bank user's: all), newest first, one page.
create or replace function getpaymentimportedfiledata(p_userid int, p_pageno int, p_pagesize int, p_result inout refcursor)
language plpgsql as $$
declare
    v_cust int := lms_usercustomer(p_userid);
    v_size int := greatest(coalesce(nullif(p_pagesize, 0), 10), 1);
begin
    open p_result for
        select f.id as "ID", f.filename as "FileName", f.status as "Status", coalesce(f.createdby, 0)::text as "CreatedBy",
               f.createddate as "CreatedDate", coalesce(f.updatedby, 0)::text as "UPDATEDBY", f.updateddate as "UPDATEDDATE",
               f.rowcount as "RowCount", coalesce(f.paymenttype, '') as "PaymentType", coalesce(f.errorfile, '') as "ERRORFILE",
               count(*) over () as "TOTALRECORDS", f.approvedrejected as "APPROVEDREJECTED", coalesce(u.firstname, '') as firstname,
               case when f.status <> 'Processed' then ''
                    else case f.approvedrejected when 1 then 'Approved' when 2 then 'Rejected' else 'Pending Approval' end end
                   as "APPROVALSTATUS",
               case when f.status = 'Processed' and f.approvedrejected = 0 then '1' else '0' end as "CANAPPROVED"
        from paymentadjustmentfile f
        left join usermaster u on u.userid = f.createdby
        where v_cust = 0 or lms_usercustomer(f.createdby) = v_cust
        order by f.id desc
        offset (greatest(coalesce(p_pageno, 1), 1) - 1) * v_size limit v_size;
end $$;

create or replace function getadjustmentfiledatabyimportid(p_importid int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select a.importid as "IMPORTID", a.newutr as "NEWUTR", a.oldutr as "OLDUTR", a.status as "STATUS",
               coalesce(a.remark, '') as remark
        from paymentadjustment a where a.importid = p_importid order by a.id;
end $$;

-- The checker's answer to a processed file that waits: A approves (each return recorded on the
-- queue, the payment given the row's status), R rejects with the remark.
create or replace function approverejectpaymentadjustmentbyfileid(p_fileid int, p_userid int, p_approvereject text,
                                                                  p_rejectionremark text)
returns setof refcursor language plpgsql as $$
declare
    c refcursor;
    r record;
    v_id bigint;
    v_approve boolean := upper(coalesce(trim(p_approvereject), '')) in ('A', 'APPROVE', 'APPROVED', '1');
    v_reject boolean := upper(coalesce(trim(p_approvereject), '')) in ('R', 'REJECT', 'REJECTED', '2');
begin
    if (v_approve or v_reject) and exists (select 1 from paymentadjustmentfile
                                           where id = p_fileid and status = 'Processed' and approvedrejected = 0) then
        update paymentadjustmentfile
           set approvedrejected = case when v_approve then 1 else 2 end,
               rejectionremark = case when v_reject then nullif(p_rejectionremark, '') end,
               updatedby = p_userid, updateddate = localtimestamp
         where id = p_fileid;
        if v_reject then
            update paymentadjustment set status = 'Rejected' where importid = p_fileid;
        else
            for r in select a.*, q.debitacctno, q.creditacctno, q.debitaccname, q.creditaccname, q.debitifsc, q.creditifsc,
                            q.txnamount, q.transparticular, q.solid, q.creditsolid
                     from paymentadjustment a join transactionqueue q on q.transactionqueueid = a.transactionqueueid
                     where a.importid = p_fileid order by a.id loop
                insert into transactionqueue (debitacctno, creditacctno, refno, txnamount, transparticular, tranremarks, remarks,
                                              debitifsc, creditifsc, debitaccname, creditaccname, transactionmode, batchid, status,
                                              solid, creditsolid, modulename, poststatus, transactionstatus, utrno, tranrefno)
                values (r.creditacctno, r.debitacctno, r.newutr, r.txnamount, r.transparticular, 'adjustment', r.remark,
                        r.creditifsc, r.debitifsc, r.creditaccname, r.debitaccname, 'Fund Trans', p_fileid::text, 'S',
                        r.creditsolid, r.solid, 'adjustment', 'Successful', 'Success', r.newutr, r.newutr)
                returning transactionqueueid into v_id;
                update paymentadjustment set reversalqueueid = v_id where id = r.id;
                if r.transparticular ~ '^\d+$' then
                    if r.paymenttype = 1 then
                        update paymentstracking set postingstatus = r.status, updatedby = p_userid, updateddate = localtimestamp
                         where paymentstrackingid = r.transparticular::int;
                    elsif r.paymenttype = 2 then
                        update aeoandiecpaymentstracking set status = r.status, updatedby = p_userid, updateddate = localtimestamp
                         where aeoandiecpaymentid = r.transparticular::int;
                    elsif r.paymenttype = 3 then
                        update adminexpensepaymentstracking set status = r.status, updatedby = p_userid, updateddate = localtimestamp
                         where adminexpensepaymentid = r.transparticular::int;
                    end if;
                end if;
            end loop;
        end if;
    end if;
    open c for select id as "ID", approvedrejected as "APPROVEDREJECTED" from paymentadjustmentfile where id = p_fileid;
    return next c;
end $$;

-- =============================================================================================
-- file imports of ULB and admin-expense payments
-- A payment file (PostFile, then GetAndInsertImportFileData) is an importdetails row (master
-- 'Upload AOE And IEC Payments' or 'Upload Monitoring and Supervision Payments') whose sheet rows
-- land in tblvalidateaeoandiecpaymentstracking / tblvalidateadminexpensepayment (columns: the
-- template's headers without spaces; 'Net Amount' becomes amount, 'Expense Type' payeetype).
-- validateUpload... checks every row; a file without bad rows becomes payments of the file
-- (importid) that hold the ULB's A & OE / IEC limit or the admin-expense limit, and the file goes
-- into the workflow of its module (customer 3707 for ULB files, as the code fixes; 0 for admin).
-- On the file's last approval its payments go on transactionqueue; a rejected file or payment
-- gives its limit back.
-- =============================================================================================
alter table aeoandiecpaymentstracking add column if not exists importid int;
alter table adminexpensepaymentstracking add column if not exists importid int;
create index if not exists aeoandiecpaymentstracking_import_idx on aeoandiecpaymentstracking (importid);
create index if not exists adminexpensepaymentstracking_import_idx on adminexpensepaymentstracking (importid);
alter table if exists importdetails add column if not exists accountlimit numeric(20, 2);

-- The admin-expense file's upload module (its workflow is configured like the others').
insert into modulemaster (moduleid, modulename, menuid, modulepath, sortorder, isworkflow)
select (select max(moduleid) from modulemaster) + 1, 'Upload Monitoring and Supervision Payments', 3,
       'upload-monitoring-supervision-payments', 9, 1
where not exists (select 1 from modulemaster where modulename = 'Upload Monitoring and Supervision Payments');
select setval('modulemaster_moduleid_seq', greatest((select max(moduleid) from modulemaster), (select last_value from modulemaster_moduleid_seq), 1));
insert into rolemodulemapping (roleid, moduleid, add_, edit, view_, delete_, checker, import, export, sweepexecute, createdby)
select 1, m.moduleid, 1, 1, 1, 1, 1, 1, 1, 1, 1 from modulemaster m
where m.modulename = 'Upload Monitoring and Supervision Payments'
on conflict do nothing;

create table if not exists tblvalidateaeoandiecpaymentstracking (
    id                 serial primary key,
    fileid             int not null,
    payeename          varchar(300),
    payeeaccountnumber text,              -- encrypted (the controller encrypts the column)
    ifsccode           varchar(50),
    payeetype          varchar(50),       -- 'A & OE' or 'IEC' (the template's Expense Type)
    amount             varchar(50),
    remark             varchar(500),
    status             int not null default 0,
    errormessage       text,
    inserteddate       timestamp not null default localtimestamp
);
create index if not exists tblvalidateaeoandiecpaymentstracking_file_idx on tblvalidateaeoandiecpaymentstracking (fileid);

create table if not exists tblvalidateadminexpensepayment (
    id                 serial primary key,
    fileid             int not null,
    payeename          varchar(300),
    payeeaccountnumber text,              -- encrypted (the controller encrypts the column)
    ifsccode           varchar(50),
    amount             varchar(50),
    remark             varchar(500),
    jobcardnumber      varchar(50),
    payeetype          varchar(50),       -- set by the controller: Beneficiary with a Job Card Number, else Vendor
    status             int not null default 0,
    errormessage       text,
    inserteddate       timestamp not null default localtimestamp
);
create index if not exists tblvalidateadminexpensepayment_file_idx on tblvalidateadminexpensepayment (fileid);

-- ---------------------------------------------------------------------------------------------
-- ULB (A & OE / IEC) payment files
-- ---------------------------------------------------------------------------------------------
create or replace function aeoandiecpaymentstrackinginsertimportdetails(v_filename text, v_importedby int,
    v_originalfilename text, v_mastername text, v_ulbaccountid text, v_ulbids text, v_childids text,
    v_importid inout refcursor)
language plpgsql as $$
declare
    v_id int;
begin
    insert into importdetails (filename, originalfilename, mastername, importedby, accountid, ulbid, childid, customerid)
    values (v_filename, v_originalfilename, v_mastername, v_importedby, lms_int(v_ulbaccountid),
            coalesce(nullif(lms_int(v_ulbids), 0), lms55_userulb(v_importedby)), nullif(lms_int(v_childids), 0),
            lms_usercustomer(v_importedby))
    returning importid into v_id;
    open v_importid for select v_id as "currentId";
end $$;

-- A file that could not be read: its reason and the status Failed (total -1).
create or replace function aeoandiecpaymentstrackingupdateimportdata(v_filename text, v_updatedby int, v_failuredetail text,
                                                                     v_totalcount int, v_importid int) returns int
language plpgsql as $$
begin
    return udpupdateimportdata(v_filename, v_updatedby, v_failuredetail, v_totalcount, v_importid);
end $$;

-- Checks the rows of a ULB payment file: a payee name, an account of an active AOE/IEC payee of the
-- row's expense type, an amount above 0, and each kind's total within the ULB's balance of it.
-- All good: one payment a row (holding the limit) and the file starts its workflow. Answers the
-- failed rows (srno, errormessage).
create or replace function validateuploadaeoandiecpaymentstracking(p_userid int, p_importid int, p_errorfilename text,
                                                                   p_ulbid int, p_childulbid int) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
    v_imp record;
    v_ulb int;
    v_total int;
    v_failed int;
    v_status text;
    r record;
begin
    select * into v_imp from importdetails where importid = p_importid;
    v_ulb := coalesce(nullif(p_ulbid, 0), v_imp.ulbid, lms55_userulb(p_userid));
    update tblvalidateaeoandiecpaymentstracking t
       set errormessage = nullif(concat_ws(', ',
               case when coalesce(trim(t.payeename), '') = '' then 'Payee Name is required' end,
               case when coalesce(trim(t.payeetype), '') not in ('A & OE', 'IEC') then 'Expense Type must be A & OE or IEC' end,
               case when coalesce(t.payeeaccountnumber, '') = '' then 'Payee Account Number is required'
                    when not exists (select 1 from aeoandiecpayeemaster p where p.isdelete = 0 and p.payeestatus = 1
                                     and p.accountnumber = t.payeeaccountnumber)
                    then 'Payee Account Number is not an AOE/IEC payee'
                    when trim(t.payeetype) in ('A & OE', 'IEC') and not exists (
                         select 1 from aeoandiecpayeemaster p where p.isdelete = 0 and p.payeestatus = 1
                         and p.accountnumber = t.payeeaccountnumber and upper(coalesce(p.payeetype, '')) = upper(trim(t.payeetype)))
                    then 'Payee is not an ' || trim(t.payeetype) || ' payee' end,
               case when coalesce(lms_pay_num(t.amount), 0) <= 0 then 'Amount must be a number greater than zero' end), '')
     where t.fileid = p_importid;
    select count(*), count(*) filter (where errormessage is not null) into v_total, v_failed
      from tblvalidateaeoandiecpaymentstracking where fileid = p_importid;
    if v_failed = 0 then
        for r in select trim(t.payeetype) as kind, sum(lms_pay_num(t.amount)) as total
                 from tblvalidateaeoandiecpaymentstracking t where t.fileid = p_importid group by trim(t.payeetype) loop
            if r.total > lms_ulbpay_balance(v_ulb, case when r.kind = 'A & OE' then 1 else 2 end) then
                update tblvalidateaeoandiecpaymentstracking
                   set errormessage = 'Total ' || r.kind || ' amount exceeds the ' || r.kind || ' balance limit'
                 where fileid = p_importid and trim(payeetype) = r.kind;
            end if;
        end loop;
        select count(*) filter (where errormessage is not null) into v_failed
          from tblvalidateaeoandiecpaymentstracking where fileid = p_importid;
    end if;
    update tblvalidateaeoandiecpaymentstracking set status = case when errormessage is null then 1 else 2 end
     where fileid = p_importid;
    if v_failed = 0 and v_total > 0 then
        v_status := lms_wf_act('Upload AOE And IEC Payments', p_importid, 3707, p_userid, 'I');
        insert into aeoandiecpaymentstracking (ulbaccountid, configtype, configid, amount, remark, userid, mobileauthentication,
                                               ulbid, childulbid, status, importid)
        select v_imp.accountid, case when trim(t.payeetype) = 'A & OE' then 1 else 2 end, pm.payeeid, lms_pay_num(t.amount),
               t.remark, p_userid, coalesce(v_imp.mobileauthentication, 0), v_ulb,
               coalesce(nullif(p_childulbid, 0), v_imp.childid), v_status, p_importid
        from tblvalidateaeoandiecpaymentstracking t
        join lateral (select p.payeeid from aeoandiecpayeemaster p
                      where p.isdelete = 0 and p.payeestatus = 1 and p.accountnumber = t.payeeaccountnumber
                        and upper(coalesce(p.payeetype, '')) = upper(trim(t.payeetype)) order by p.payeeid limit 1) pm on true
        where t.fileid = p_importid order by t.id;
        perform adjustlimitanoenicepayments(p_userid, t.aeoandiecpaymentid, 'Debit', t.amount, t.configtype)
           from aeoandiecpaymentstracking t where t.importid = p_importid;
    end if;
    update importdetails
       set totalcount = v_total, ulbid = v_ulb,
           failuredetail = case when v_failed > 0 then p_errorfilename else failuredetail end,
           status = case when v_failed > 0 or v_total = 0 then 'Failed' else v_status end,
           updatedby = p_userid, updateddate = localtimestamp
     where importid = p_importid;
    open c for
        select n as srno, errormessage
        from (select row_number() over (order by id) as n, errormessage from tblvalidateaeoandiecpaymentstracking
              where fileid = p_importid) x
        where errormessage is not null order by n;
    return next c;
end $$;

-- The ULB payment files of the user's customer (of the ULB and child when given; one file with
-- p_importid), a page of them.
create or replace function getimportfiledataaeoiecpayment(p_userid int, p_pageno int, p_pagesize int,
    p_mobileauthentication int, p_ulbid int, p_childid int, p_importid int default 0,
    p_totalnoofrecords out int, p_cursor out refcursor)
language plpgsql as $$
declare
    v_cust int := lms_usercustomer(p_userid);
    v_size int := greatest(coalesce(p_pagesize, 5), 1);
begin
    create temporary table if not exists lms_ulbpay_files (id int) on commit drop;
    delete from lms_ulbpay_files;
    insert into lms_ulbpay_files
    select i.importid from importdetails i
    where i.mastername = 'Upload AOE And IEC Payments'
      and (coalesce(p_importid, 0) = 0 or i.importid = p_importid)
      and (coalesce(p_importid, 0) <> 0 or i.importedby = p_userid or lms_usercustomer(i.importedby) = v_cust)
      and (coalesce(p_importid, 0) <> 0 or coalesce(p_ulbid, 0) = 0 or coalesce(i.ulbid, 0) in (0, p_ulbid))
      and (coalesce(p_importid, 0) <> 0 or coalesce(p_childid, 0) = 0 or coalesce(i.childid, 0) in (0, p_childid));
    select count(*) into p_totalnoofrecords from lms_ulbpay_files;
    open p_cursor for
        select i.importid as "ImportId", i.filename as "FileName", i.originalfilename as "OriginalFileName",
               to_char(i.importeddate, 'DD-MM-YYYY HH12:MI AM') as "ImportedDate", i.importedby as "userId",
               coalesce(lms_username(i.importedby), '') as username, coalesce(i.totalcount, 0) as "TotalCount",
               (select coalesce(sum(p.amount), 0) from aeoandiecpaymentstracking p where p.importid = i.importid) as "TotalAmount",
               i.failuredetail as "FailureDetail", i.status as "Status", coalesce(i.customerid, 0)::text as customerid,
               coalesce(i.ulbid, 0) as "ulbId", coalesce(i.childid, 0) as "childId",
               lms_wf_path('Upload AOE And IEC Payments', i.importid, 3707, p_userid) as actionuserids,
               0 as "workflowStageNumber", 0 as "canApproveRecord", i.mobileauthentication as "MobileAuthentication",
               coalesce(i.rejectionremark, '') as "RejectionRemark"
        from importdetails i where i.importid in (select id from lms_ulbpay_files)
        order by i.importid desc
        offset case when coalesce(p_importid, 0) <> 0 then 0 else (greatest(coalesce(p_pageno, 1), 1) - 1) * v_size end
        limit v_size;
end $$;

-- The payments of one ULB file, a page of them.
create or replace function gettemplatefileaeoiecpaymentdata(p_userid int, p_pageno int, p_pagesize int, p_fileid int,
                                                            p_totalnoofrecords out int, p_cursor out refcursor)
language plpgsql as $$
declare
    v_size int := greatest(coalesce(p_pagesize, 5), 1);
begin
    select count(*) into p_totalnoofrecords from aeoandiecpaymentstracking where importid = p_fileid;
    open p_cursor for
        select t.aeoandiecpaymentid as "AeoandIecPaymentId", t.aeoandiecpaymentid as pid, p.payeename as "PAYEENAME",
               coalesce(p.ifsccode, '') as "IFSCCODE", lms_ulbpay_configname(t.configtype) as "EXPENSETYPE",
               t.amount as "Amount", coalesce(t.remark, '') as "Remark", t.status as "Status", t.isexecuted as "IsExecuted",
               t.importid as "ImportId"
        from aeoandiecpaymentstracking t left join aeoandiecpayeemaster p on p.payeeid = t.configid
        where t.importid = p_fileid
        order by t.aeoandiecpaymentid
        offset (greatest(coalesce(p_pageno, 1), 1) - 1) * v_size limit v_size;
end $$;

-- Takes one payment out of its file before the file is approved; its limit comes back.
create or replace function rejectaoeiecpaymentrecordsingle(p_pid int) returns setof refcursor language plpgsql as $$
declare
    c refcursor;
    v record;
begin
    update aeoandiecpaymentstracking set status = 'Rejected', approvedrejected = 2, updateddate = localtimestamp
     where aeoandiecpaymentid = p_pid and isexecuted = 0 and status <> 'Rejected'
    returning * into v;
    if found then
        perform adjustlimitanoenicepayments(v.userid, v.aeoandiecpaymentid, 'Credit', v.amount + v.tds, v.configtype);
    end if;
    open c for select aeoandiecpaymentid as pid, status from aeoandiecpaymentstracking where aeoandiecpaymentid = p_pid;
    return next c;
end $$;

-- The file's stage after a step of its workflow; its payments follow (a rejection gives their limit back).
create or replace function updateaeoiecimportdetails(p_status text, p_importid int, p_approvereject text,
    p_mobileauthentication int, p_rejectionremark text, p_userid int, p_approvedstagecompleted int) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    update importdetails
       set status = p_status, mobileauthentication = coalesce(p_mobileauthentication, mobileauthentication),
           rejectionremark = case when upper(p_approvereject) = 'R' then nullif(p_rejectionremark, '') else rejectionremark end,
           updatedby = p_userid, updateddate = localtimestamp
     where importid = p_importid;
    if upper(p_approvereject) = 'R' then
        perform adjustlimitanoenicepayments(p_userid, t.aeoandiecpaymentid, 'Credit', t.amount + t.tds, t.configtype)
           from aeoandiecpaymentstracking t where t.importid = p_importid and t.status <> 'Rejected' and t.isexecuted = 0;
    end if;
    update aeoandiecpaymentstracking
       set status = case when upper(p_approvereject) = 'R' then 'Rejected' when p_approvedstagecompleted = 1 then 'Approved' else p_status end,
           approvedrejected = case when upper(p_approvereject) = 'R' then 2 when p_approvedstagecompleted = 1 then 1 else approvedrejected end,
           rejectionremark = case when upper(p_approvereject) = 'R' then nullif(p_rejectionremark, '') else rejectionremark end,
           updatedby = p_userid, updateddate = localtimestamp
     where importid = p_importid and status <> 'Rejected' and isexecuted = 0;
    open c for select importid as "ImportId", status as "Status" from importdetails where importid = p_importid;
    return next c;
end $$;

-- Puts the approved payments of an approved ULB file on the transaction queue, as the single
-- payments go (module 'AOE and IEC Payments', the payment id as particular, account numbers,
-- names and the mobile number encrypted as stored).
create or replace function executeaeoiecbulkfile(p_importid int) returns setof refcursor language plpgsql as $$
declare
    c refcursor;
begin
    create temporary table if not exists lms_ulbpay_bulk (id int) on commit drop;
    delete from lms_ulbpay_bulk;
    insert into lms_ulbpay_bulk select aeoandiecpaymentid from aeoandiecpaymentstracking
     where importid = p_importid and status = 'Approved' and isexecuted = 0;
    insert into transactionqueue (debitacctno, creditacctno, txnamount, transparticular, tranremarks, remarks, debitifsc,
                                  creditifsc, debitaccname, creditaccname, transactionmode, creditaccmobile, batchid, status,
                                  solid, modulename, istds)
    select d.accountnumber, p.accountnumber, t.amount, t.aeoandiecpaymentid::text, 'payments', coalesce(t.remark, ''),
           coalesce(db.ifsccode, ''), coalesce(p.ifsccode, ''), d.accountname, p.payeename,
           case when upper(left(coalesce(db.ifsccode, ''), 4)) = upper(left(coalesce(p.ifsccode, ''), 4)) then 'Fund Trans' else 'NEFT' end,
           p.mobilenumber, p_importid::text, 'I', coalesce(db.solid, ''), 'AOE and IEC Payments', '0'
    from aeoandiecpaymentstracking t
    join aeoandiecpayeemaster p on p.payeeid = t.configid
    left join accountmaster d on d.accountid = t.ulbaccountid
    left join branchmaster db on db.branchid = d.branchid
    where t.aeoandiecpaymentid in (select id from lms_ulbpay_bulk);
    update aeoandiecpaymentstracking set isexecuted = 1, updateddate = localtimestamp
     where aeoandiecpaymentid in (select id from lms_ulbpay_bulk);
    update importdetails set status = 'Executed', updateddate = localtimestamp
     where importid = p_importid and exists (select 1 from lms_ulbpay_bulk);
    open c for select count(*)::int as "Queued" from lms_ulbpay_bulk;
    return next c;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Admin-expense payment files
-- ---------------------------------------------------------------------------------------------
create or replace function adminexpensepaymentinsertimportdetails(v_filename text, v_importedby int, v_originalfilename text,
    v_mastername text, v_snaaccountid text, v_snaaccountlimit text, v_importid inout refcursor)
language plpgsql as $$
declare
    v_id int;
begin
    insert into importdetails (filename, originalfilename, mastername, importedby, accountid, accountlimit, customerid)
    values (v_filename, v_originalfilename, v_mastername, v_importedby, lms_int(v_snaaccountid),
            lms_pay_num(v_snaaccountlimit), lms_usercustomer(v_importedby))
    returning importid into v_id;
    open v_importid for select v_id as "currentId";
end $$;

-- Checks the rows of an admin-expense file: a payee name, an account of an active payee, an amount
-- above 0, and the file's total within the SNA account limit that the file was given. All good:
-- one payment a row (holding the limit) and the file starts its workflow. Answers the failed rows (srno, errormessage).
create or replace function validateuploadadminexpensepayments(p_userid int, p_importid int, p_errorfilename text)
returns setof refcursor language plpgsql as $$
declare
    c refcursor;
    v_imp record;
    v_total int;
    v_failed int;
    v_sum numeric;
    v_status text;
begin
    select * into v_imp from importdetails where importid = p_importid;
    update tblvalidateadminexpensepayment t
       set errormessage = nullif(concat_ws(', ',
               case when coalesce(trim(t.payeename), '') = '' then 'Payee Name is required' end,
               case when coalesce(t.payeeaccountnumber, '') = '' then 'Payee Account Number is required'
                    when not exists (select 1 from payeemaster p where p.isdelete = 0 and p.payeestatus = 1
                                     and p.accountnumber = t.payeeaccountnumber)
                    then 'Payee Account Number is not a payee' end,
               case when coalesce(lms_pay_num(t.amount), 0) <= 0 then 'Amount must be a number greater than zero' end), '')
     where t.fileid = p_importid;
    select count(*), count(*) filter (where errormessage is not null), coalesce(sum(lms_pay_num(amount)), 0)
      into v_total, v_failed, v_sum from tblvalidateadminexpensepayment where fileid = p_importid;
    if v_failed = 0 and v_imp.accountlimit is not null and v_sum > v_imp.accountlimit then
        update tblvalidateadminexpensepayment set errormessage = 'Total amount exceeds the SNA account limit' where fileid = p_importid;
        v_failed := v_total;
    end if;
    update tblvalidateadminexpensepayment set status = case when errormessage is null then 1 else 2 end where fileid = p_importid;
    if v_failed = 0 and v_total > 0 then
        v_status := lms_wf_act('Upload Monitoring and Supervision Payments', p_importid, 0, p_userid, 'I');
        insert into adminexpensepaymentstracking (snaaccountid, payeeid, amount, remark, userid, mobileauthentication, status, importid)
        select v_imp.accountid, pm.payeeid, lms_pay_num(t.amount), t.remark, p_userid, coalesce(v_imp.mobileauthentication, 0),
               v_status, p_importid
        from tblvalidateadminexpensepayment t
        join lateral (select p.payeeid from payeemaster p
                      where p.isdelete = 0 and p.payeestatus = 1 and p.accountnumber = t.payeeaccountnumber
                      order by p.payeeid limit 1) pm on true
        where t.fileid = p_importid order by t.id;
        perform adjustlimitadminexpensespayments(p_userid, t.adminexpensepaymentid, 'Debit', t.amount, t.snaaccountid)
           from adminexpensepaymentstracking t where t.importid = p_importid;
    end if;
    update importdetails
       set totalcount = v_total,
           failuredetail = case when v_failed > 0 then p_errorfilename else failuredetail end,
           status = case when v_failed > 0 or v_total = 0 then 'Failed' else v_status end,
           updatedby = p_userid, updateddate = localtimestamp
     where importid = p_importid;
    open c for
        select n as srno, errormessage
        from (select row_number() over (order by id) as n, errormessage from tblvalidateadminexpensepayment
              where fileid = p_importid) x
        where errormessage is not null order by n;
    return next c;
end $$;

-- The admin-expense files of the user's customer (one file with p_importid), a page of them.
create or replace function udpgetimportfileadminexpensepayments(p_userid int, p_pageno int, p_pagesize int,
    p_mobileauthentication int, p_importid int default 0, p_totalnoofrecords out int, p_cursor out refcursor)
language plpgsql as $$
declare
    v_cust int := lms_usercustomer(p_userid);
    v_size int := greatest(coalesce(p_pagesize, 5), 1);
begin
    create temporary table if not exists lms_ulbpay_adminfiles (id int) on commit drop;
    delete from lms_ulbpay_adminfiles;
    insert into lms_ulbpay_adminfiles
    select i.importid from importdetails i
    where i.mastername = 'Upload Monitoring and Supervision Payments'
      and (coalesce(p_importid, 0) = 0 or i.importid = p_importid)
      and (coalesce(p_importid, 0) <> 0 or i.importedby = p_userid or coalesce(i.customerid, lms_usercustomer(i.importedby)) = v_cust);
    select count(*) into p_totalnoofrecords from lms_ulbpay_adminfiles;
    open p_cursor for
        select i.importid as "ImportId", i.filename as "FileName", i.originalfilename as "OriginalFileName",
               to_char(i.importeddate, 'DD-MM-YYYY HH12:MI AM') as "ImportedDate", i.importedby as "userId",
               coalesce(lms_username(i.importedby), '') as username, coalesce(i.totalcount, 0) as "TotalCount",
               (select coalesce(sum(p.amount), 0) from adminexpensepaymentstracking p where p.importid = i.importid) as "TotalAmount",
               i.failuredetail as "FailureDetail", i.status as "Status", coalesce(i.customerid, 0)::text as customerid,
               lms_wf_path('Upload Monitoring and Supervision Payments', i.importid, 0, p_userid) as actionuserids,
               0 as "workflowStageNumber", 0 as "canApproveRecord", i.mobileauthentication as "MobileAuthentication",
               coalesce(i.rejectionremark, '') as "RejectionRemark"
        from importdetails i where i.importid in (select id from lms_ulbpay_adminfiles)
        order by i.importid desc
        offset case when coalesce(p_importid, 0) <> 0 then 0 else (greatest(coalesce(p_pageno, 1), 1) - 1) * v_size end
        limit v_size;
end $$;

-- The payments of one admin-expense file, a page of them (payee and SNA account names and the
-- credit account number as stored: encrypted).
create or replace function gettemplatefileadminexppaymentdata(p_userid int, p_pageno int, p_pagesize int, p_fileid int,
                                                              p_totalnoofrecords out int, p_cursor out refcursor)
language plpgsql as $$
declare
    v_size int := greatest(coalesce(p_pagesize, 5), 1);
begin
    select count(*) into p_totalnoofrecords from adminexpensepaymentstracking where importid = p_fileid;
    open p_cursor for
        select t.adminexpensepaymentid as "AdminExpensePaymentId", t.adminexpensepaymentid as pid, p.payeename as "PAYEENAME",
               p.accountnumber as "CREDITACCOUNTNUMBER", coalesce(p.ifsccode, '') as "CREDITIFSC", a.accountname as "SNAACCOUNTNAME",
               t.amount as "Amount", coalesce(t.remark, '') as "Remark", t.status as "Status", t.isexecuted as "IsExecuted",
               t.importid as "ImportId"
        from adminexpensepaymentstracking t
        left join payeemaster p on p.payeeid = t.payeeid
        left join accountmaster a on a.accountid = t.snaaccountid
        where t.importid = p_fileid
        order by t.adminexpensepaymentid
        offset (greatest(coalesce(p_pageno, 1), 1) - 1) * v_size limit v_size;
end $$;

create or replace function rejectadadminexpensepaymentrecordsingle(p_pid int) returns setof refcursor language plpgsql as $$
declare
    c refcursor;
    v record;
begin
    update adminexpensepaymentstracking set status = 'Rejected', approvedrejected = 2, updateddate = localtimestamp
     where adminexpensepaymentid = p_pid and isexecuted = 0 and status <> 'Rejected'
    returning * into v;
    if found then
        perform adjustlimitadminexpensespayments(v.userid, v.adminexpensepaymentid, 'Credit', v.amount + v.tds, v.snaaccountid);
    end if;
    open c for select adminexpensepaymentid as pid, status from adminexpensepaymentstracking where adminexpensepaymentid = p_pid;
    return next c;
end $$;

create or replace function updateadminexpimportdetails(p_status text, p_importid int, p_approvereject text,
    p_mobileauthentication int, p_rejectionremark text, p_userid int, p_approvedstagecompleted int) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    update importdetails
       set status = p_status, mobileauthentication = coalesce(p_mobileauthentication, mobileauthentication),
           rejectionremark = case when upper(p_approvereject) = 'R' then nullif(p_rejectionremark, '') else rejectionremark end,
           updatedby = p_userid, updateddate = localtimestamp
     where importid = p_importid;
    if upper(p_approvereject) = 'R' then
        perform adjustlimitadminexpensespayments(p_userid, t.adminexpensepaymentid, 'Credit', t.amount + t.tds, t.snaaccountid)
           from adminexpensepaymentstracking t where t.importid = p_importid and t.status <> 'Rejected' and t.isexecuted = 0;
    end if;
    update adminexpensepaymentstracking
       set status = case when upper(p_approvereject) = 'R' then 'Rejected' when p_approvedstagecompleted = 1 then 'Approved' else p_status end,
           approvedrejected = case when upper(p_approvereject) = 'R' then 2 when p_approvedstagecompleted = 1 then 1 else approvedrejected end,
           rejectionremark = case when upper(p_approvereject) = 'R' then nullif(p_rejectionremark, '') else rejectionremark end,
           updatedby = p_userid, updateddate = localtimestamp
     where importid = p_importid and status <> 'Rejected' and isexecuted = 0;
    open c for select importid as "ImportId", status as "Status" from importdetails where importid = p_importid;
    return next c;
end $$;

-- Puts the approved payments of an approved admin-expense file on the transaction queue, as the
-- single payments go (module 'Monitoring and Supervision Payments').
create or replace function executeadminexpbulkfile(p_importid int) returns setof refcursor language plpgsql as $$
declare
    c refcursor;
begin
    create temporary table if not exists lms_ulbpay_adminbulk (id int) on commit drop;
    delete from lms_ulbpay_adminbulk;
    insert into lms_ulbpay_adminbulk select adminexpensepaymentid from adminexpensepaymentstracking
     where importid = p_importid and status = 'Approved' and isexecuted = 0;
    insert into transactionqueue (debitacctno, creditacctno, txnamount, transparticular, tranremarks, remarks, debitifsc,
                                  creditifsc, debitaccname, creditaccname, transactionmode, creditaccmobile, batchid, status,
                                  solid, modulename, istds)
    select d.accountnumber, p.accountnumber, t.amount, t.adminexpensepaymentid::text, 'AdminExpensePayment', coalesce(t.remark, ''),
           coalesce(db.ifsccode, ''), coalesce(p.ifsccode, ''), d.accountname, p.payeename,
           case when upper(left(coalesce(db.ifsccode, ''), 4)) = upper(left(coalesce(p.ifsccode, ''), 4)) then 'Fund Trans' else 'NEFT' end,
           p.mobilenumber, p_importid::text, 'I', coalesce(db.solid, ''), 'Monitoring and Supervision Payments', '0'
    from adminexpensepaymentstracking t
    join payeemaster p on p.payeeid = t.payeeid
    left join accountmaster d on d.accountid = t.snaaccountid
    left join branchmaster db on db.branchid = d.branchid
    where t.adminexpensepaymentid in (select id from lms_ulbpay_adminbulk);
    update adminexpensepaymentstracking set isexecuted = 1, updateddate = localtimestamp
     where adminexpensepaymentid in (select id from lms_ulbpay_adminbulk);
    update importdetails set status = 'Executed', updateddate = localtimestamp
     where importid = p_importid and exists (select 1 from lms_ulbpay_adminbulk);
    open c for select count(*)::int as "Queued" from lms_ulbpay_adminbulk;
    return next c;
end $$;
