-- =============================================================================================
-- Reports (2): api/DynamicReportApi (report definitions and their run) and the api/ReportsApi
-- actions whose work is in ReportsOrclBAL.6.cs to ReportsOrclBAL.10.cs.
-- The reports read the other areas' tables; this file owns the dynamic report definitions.
-- =============================================================================================

-- Oracle's TRUNC(date) for the given SQL of the dynamic reports' date-range filter.
create or replace function trunc(timestamp) returns date language sql immutable as $$ select $1::date $$;

-- ---------------------------------------------------------------------------------------------
-- Dynamic reports: a definition is a menu name, a header, a description, a query and its filters
-- ('[Column:Dropdown]|[Column:Textbox]|[Column:Date]|[Column:Daterange]').
-- ---------------------------------------------------------------------------------------------
create table if not exists dynamicreportmaster (
    dynamicreportid   serial primary key,
    reportmenuname    varchar(200) not null unique,
    reportheader      varchar(500),
    reportdescription varchar(1000),
    reportqry         text not null,
    reportparams      varchar(2000),
    createdby         int,
    createddate       timestamp default localtimestamp,
    updatedby         int,
    updateddate       timestamp
);

-- Saves a definition (a new name inserts, a known name updates) and answers the query's columns
-- (v_cursor, no rows) and the definition's id (v_cursor1).
create or replace function submitreportconfig(p_reportname text, p_reportheader text, p_reportdescription text,
    p_reportquery text, p_loginid int, v_cursor inout refcursor, v_cursor1 inout refcursor)
language plpgsql as $$
declare v_id int;
begin
    insert into dynamicreportmaster (reportmenuname, reportheader, reportdescription, reportqry, createdby)
    values (p_reportname, p_reportheader, p_reportdescription, p_reportquery, p_loginid)
    on conflict (reportmenuname) do update set reportheader = excluded.reportheader,
        reportdescription = excluded.reportdescription, reportqry = excluded.reportqry,
        updatedby = p_loginid, updateddate = localtimestamp
    returning dynamicreportid into v_id;
    open v_cursor for execute 'select * from (' || replace(p_reportquery, '[#UserId#]', p_loginid::text) || ') a where 1 = 0';
    open v_cursor1 for select v_id as ids;
end $$;

-- Sets the filters of a definition.
create or replace function submitreportparameter(p_reportid int, p_reportparameter text, v_cursor1 inout refcursor)
language plpgsql as $$
begin
    update dynamicreportmaster set reportparams = p_reportparameter, updateddate = localtimestamp
     where dynamicreportid = p_reportid;
    if found then
        open v_cursor1 for select 'Report parameters saved successfully'::text as message;
    else
        open v_cursor1 for select 'Report not found'::text as message;
    end if;
end $$;

create or replace function getallreportsconfig(v_cursor1 inout refcursor)
language plpgsql as $$
begin
    open v_cursor1 for select dynamicreportid, reportmenuname, reportdescription
      from dynamicreportmaster order by reportmenuname;
end $$;

-- The caller adds no cursor parameter: the definition comes back as the function's own cursor.
create or replace function getdynamicreportbyid(p_reportid int, v_cursor out refcursor)
language plpgsql as $$
begin
    open v_cursor for select dynamicreportid, reportmenuname, reportheader, reportdescription,
           reportqry, coalesce(reportparams, '') as reportparams
      from dynamicreportmaster where dynamicreportid = p_reportid;
end $$;

-- ---------------------------------------------------------------------------------------------
-- The transaction report's pickers: the customers and the accounts a user may report on
-- (a customer's user its own customer, a bank user every customer: lms_usercustomer, db/30).
-- Account numbers and names go out as stored (encrypted).
-- ---------------------------------------------------------------------------------------------
create or replace function getcustomerlistfortransactionreport(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select c.custpkid, c.customerid, c.customername, c.status
      from customermaster c
     where c.isdelete = 0 and lms_usercustomer(v_userid) in (0, c.custpkid)
     order by c.customername;
end $$;

-- GetAccountNumbers (GETTRIBALACCOUNTNUMBERLISTDASHBOARD) is the dashboards' (db/85_heatmap.sql);
-- an earlier version of this file made a second one, which goes.
drop function if exists gettribalaccountnumberlistdashboard(int, int, refcursor);

create or replace function getaccountnumbersfornssh(p_userid int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select a.accountid, a.accountnumber, a.accountname, a.customerid
      from accountmaster a
     where lms_usercustomer(p_userid) in (0, a.customerid)
     order by a.accountid;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Audit histories: the field changes of one entity (0: all), by day, name and action, one page
-- (page 0 or size 0: all), newest first, each row with the count of all that match; modifiedby
-- is the changing user's first name as stored (encrypted).
-- ---------------------------------------------------------------------------------------------
create or replace function lms_rpt_onpage(p_rn bigint, p_pageno int, p_pagesize int) returns boolean
language sql immutable as $$
    select p_rn > (greatest(coalesce(p_pageno, 1), 1) - 1) * coalesce(nullif(p_pagesize, 0), 1000000)
       and p_rn <= greatest(coalesce(p_pageno, 1), 1) * coalesce(nullif(p_pagesize, 0), 1000000)
$$;

create or replace function udpgetrolemasteraudithistory(v_roleid int, v_userloginid int, v_createddate date,
    v_pageno int, v_pagesize int, v_rolename text, v_action int, v_createdby int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select * from (
        select coalesce(a.rolename, r.rolename)::text as rolename, a.fieldname, a.oldvalue, a.newvalue, a.action,
               a.createddate, coalesce(m.firstname, '') as modifiedby,
               row_number() over (order by a.createddate desc, a.auditid desc) as rn, count(*) over () as totalcount
          from rolemasteraudit a
          left join rolemaster r on r.roleid = a.roleid
          left join usermaster m on m.userid = a.modifiedby
         where (coalesce(v_roleid, 0) = 0 or a.roleid = v_roleid)
           and (v_createddate is null or a.createddate::date = v_createddate)
           and (coalesce(v_rolename, '') = '' or coalesce(a.rolename, r.rolename) ilike '%' || v_rolename || '%')
           and (v_action is null or a.action = v_action)
           and (v_createdby is null or a.modifiedby = v_createdby)) x
     where lms_rpt_onpage(x.rn, v_pageno, v_pagesize) order by x.rn;
end $$;

create or replace function udpgetpayeemasteraudithistory(v_payeeid int, v_userloginid int, v_createddate date,
    v_pageno int, v_pagesize int, v_payeename text, v_action int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select * from (
        select p.payeename, a.fieldname, a.oldvalue, a.newvalue, a.action, a.createddate,
               coalesce(m.firstname, '') as modifiedby,
               row_number() over (order by a.createddate desc, a.payeeauditid desc) as rn, count(*) over () as totalcount
          from payeeaudithistory a
          left join payeemaster p on p.payeeid = a.payeeid
          left join usermaster m on m.userid = a.createdby
         where (coalesce(v_payeeid, 0) = 0 or a.payeeid = v_payeeid)
           and (v_createddate is null or a.createddate::date = v_createddate)
           and (coalesce(v_payeename, '') = '' or p.payeename = v_payeename)
           and (v_action is null or a.action = v_action)) x
     where lms_rpt_onpage(x.rn, v_pageno, v_pagesize) order by x.rn;
end $$;

create or replace function udpgetaeoiecpayeeaudithistory(v_adminpayeeid int, v_userloginid int, v_pageno int,
    v_pagesize int, v_createddate date, v_payeename text, v_action int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select * from (
        select p.payeename, a.fieldname, a.oldvalue, a.newvalue, a.action, a.createddate,
               coalesce(m.firstname, '') as modifiedby,
               row_number() over (order by a.createddate desc, a.aeoandiecpayeeauditid desc) as rn, count(*) over () as totalcount
          from aeoandiecpayeeaudithistory a
          left join aeoandiecpayeemaster p on p.payeeid = a.payeeid
          left join usermaster m on m.userid = a.createdby
         where (coalesce(v_adminpayeeid, 0) = 0 or a.payeeid = v_adminpayeeid)
           and (v_createddate is null or a.createddate::date = v_createddate)
           and (coalesce(v_payeename, '') = '' or p.payeename = v_payeename)
           and (v_action is null or a.action = v_action)) x
     where lms_rpt_onpage(x.rn, v_pageno, v_pagesize) order by x.rn;
end $$;

-- GetAccountList: the user's accounts as 'number - name' (each half as stored, encrypted).
create or replace function getallaccounts(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select a.accountnumber || ' - ' || a.accountname as accountnumber
      from accountmaster a
     where lms_usercustomer(v_userid) in (0, a.customerid)
     order by a.accountid;
end $$;

-- GetDistrictList: the LGD districts of a customer's accounts (accountmaster.dstcd), or every
-- district when no customer is given; a customer's user sees his own customer's only.
create or replace function gettransactiondistrictlist(v_userid int, v_customerid text, v_cursor inout refcursor)
language plpgsql as $$
declare v_cust int := coalesce(nullif(lms_usercustomer(v_userid), 0), nullif(btrim(coalesce(v_customerid, '')), '')::int, 0);
begin
    open v_cursor for select d.districtlgdcodeid, d.districtname, d.districtlgdcode, d.statelgdcode
      from lgddistrictcode d
     where v_cust = 0 or exists (select 1 from accountmaster a
                                  where a.customerid = v_cust and a.dstcd = d.districtlgdcode::text)
     order by d.districtname;
end $$;

-- GetInterestReport: the debit interest of each month of a financial year (financialyearmaster
-- name, e.g. '2026-2027'), waived-off interest left out; no year, no months.
create or replace function get_interest(p_fin_year text, p_data inout refcursor)
language plpgsql as $$
begin
    open p_data for
        select to_char(m.month, 'Mon-YYYY') as label,
               coalesce((select sum(i.interest) from debitinterest i
                          where i.waiveoffstatus = 0 and date_trunc('month', i.trandate) = m.month), 0) as amount
          from financialyearmaster y
          cross join lateral generate_series(date_trunc('month', y.startdate::timestamp),
                                             date_trunc('month', y.enddate::timestamp), interval '1 month') as m(month)
         where y.name = p_fin_year
         order by m.month;
end $$;

-- Report exports: each Save...ExportDetails queues a request with the report's filters (account
-- numbers encrypted) for the export service, which writes the file and sets its name; each
-- Get...ReportUser lists a user's requests of that report, newest first.
-- reporttype: PROJECT, TRANSACTION (sweep transactions), ADJUSTMENT, AOEIEC, ADMIN.
create table if not exists reportexportqueue (
    exportid            serial primary key,
    reporttype          varchar(20) not null,
    ulbname             varchar(200),
    childid             varchar(50),
    debitaccountnumber  text,
    creditaccountnumber text,
    fromdate            varchar(30),
    todate              varchar(30),
    status              varchar(50),
    transactionmode     varchar(50),
    paymenttype         varchar(50),
    referencenumber     varchar(100),
    createdby           int,
    filename            varchar(500),
    servicestatus       varchar(50),
    totalcount          varchar(20),
    createddate         timestamp not null default localtimestamp
);

create or replace function lms_rpt_queueexport(p_type text, p_ulbname text, p_childid text, p_debit text, p_credit text,
    p_from text, p_to text, p_status text, p_mode text, p_paymenttype text, p_refno text, p_createdby text,
    p_filename text, p_servicestatus text, p_totalcount text) returns void
language sql as $$
    insert into reportexportqueue (reporttype, ulbname, childid, debitaccountnumber, creditaccountnumber, fromdate, todate,
                                   status, transactionmode, paymenttype, referencenumber, createdby, filename, servicestatus, totalcount)
    values (p_type, p_ulbname, p_childid, p_debit, p_credit, p_from, p_to, p_status, p_mode, p_paymenttype, p_refno,
            nullif(btrim(coalesce(p_createdby, '')), '')::int, nullif(p_filename, ''),
            coalesce(nullif(p_servicestatus, ''), 'Pending'), p_totalcount)
$$;

create or replace function lms_rpt_exportsof(p_type text, p_userid text, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select e.createddate, coalesce(e.filename, '') as filename
      from reportexportqueue e
     where e.reporttype = p_type and e.createdby = nullif(btrim(coalesce(p_userid, '')), '')::int
     order by e.createddate desc, e.exportid desc;
end $$;

create or replace function saveexportprojectdetails(v_ulbname text, v_childid text, v_debitaccountnumber text,
    v_creditaccountnumber text, v_fromdate text, v_todate text, v_status text, v_createdby text, v_filename text,
    v_servicestatus text, v_totalcount text) returns void
language sql as $$
    select lms_rpt_queueexport('PROJECT', v_ulbname, v_childid, v_debitaccountnumber, v_creditaccountnumber, v_fromdate,
        v_todate, v_status, null, null, null, v_createdby, v_filename, v_servicestatus, v_totalcount)
$$;

create or replace function savetransactionexportsweepdetails(v_debitaccountnumber text, v_creditaccountnumber text,
    v_fromdate text, v_todate text, v_status text, v_transactionmode text, v_referencenumber text, v_createdby text,
    v_filename text, v_servicestatus text, v_totalcount text) returns void
language sql as $$
    select lms_rpt_queueexport('TRANSACTION', null, null, v_debitaccountnumber, v_creditaccountnumber, v_fromdate,
        v_todate, v_status, v_transactionmode, null, v_referencenumber, v_createdby, v_filename, v_servicestatus, v_totalcount)
$$;

create or replace function saveadjustmenttransactionexportdetails(v_debitaccountnumber text, v_creditaccountnumber text,
    v_fromdate text, v_todate text, v_status text, v_paymenttype text, v_referencenumber text, v_createdby text,
    v_filename text, v_servicestatus text, v_totalcount text) returns void
language sql as $$
    select lms_rpt_queueexport('ADJUSTMENT', null, null, v_debitaccountnumber, v_creditaccountnumber, v_fromdate,
        v_todate, v_status, null, v_paymenttype, v_referencenumber, v_createdby, v_filename, v_servicestatus, v_totalcount)
$$;

create or replace function saveaoeandiecpaymentexportdetails(v_ulbname text, v_debitaccountnumber text,
    v_creditaccountnumber text, v_fromdate text, v_todate text, v_status text, v_createdby text, v_filename text,
    v_servicestatus text, v_totalcount text) returns void
language sql as $$
    select lms_rpt_queueexport('AOEIEC', v_ulbname, null, v_debitaccountnumber, v_creditaccountnumber, v_fromdate,
        v_todate, v_status, null, null, null, v_createdby, v_filename, v_servicestatus, v_totalcount)
$$;

create or replace function saveexportadmindetails(v_debitaccountnumber text, v_creditaccountnumber text,
    v_fromdate text, v_todate text, v_status text, v_createdby text, v_filename text, v_servicestatus text,
    v_totalcount text) returns void
language sql as $$
    select lms_rpt_queueexport('ADMIN', null, null, v_debitaccountnumber, v_creditaccountnumber, v_fromdate,
        v_todate, v_status, null, null, null, v_createdby, v_filename, v_servicestatus, v_totalcount)
$$;

create or replace function getexportprojectreportuser(v_userid text, p_cursor inout refcursor)
language sql as $$ select lms_rpt_exportsof('PROJECT', v_userid, p_cursor) $$;
create or replace function gettransactionexportreportuser(v_userid text, p_cursor inout refcursor)
language sql as $$ select lms_rpt_exportsof('TRANSACTION', v_userid, p_cursor) $$;
create or replace function getadjustmenttransactionexportreportuser(v_userid text, p_cursor inout refcursor)
language sql as $$ select lms_rpt_exportsof('ADJUSTMENT', v_userid, p_cursor) $$;
create or replace function getexportaoeiecpaymentreportuser(v_userid text, p_cursor inout refcursor)
language sql as $$ select lms_rpt_exportsof('AOEIEC', v_userid, p_cursor) $$;
create or replace function getexportadminreportuser(v_userid text, p_cursor inout refcursor)
language sql as $$ select lms_rpt_exportsof('ADMIN', v_userid, p_cursor) $$;
