-- =============================================================================================
-- Reports (2): api/DynamicReportApi (report definitions and their run) and the api/ReportsApi
-- actions whose work is in ReportsOrclBAL.6.cs to ReportsOrclBAL.10.cs.
-- The reports read the other areas' tables; this file owns the dynamic report definitions.
-- =============================================================================================

-- Oracle's TRUNC(date) for the given SQL of the dynamic reports' date-range filter.
create or replace function trunc(timestamp) returns date language sql immutable as $$ select $1::date $$;

-- api/ReportsApi/GetReportData: each row is a report query, in PostgreSQL's SQL, that the action runs
-- and answers under its id with its columns and rows.
create table if not exists rpttmpqrys (
    id  int primary key,
    qry text not null
);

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

-- =============================================================================================
-- utilisation and budget reports: what was allotted or budgeted against what was paid, by ward,
-- ULB account, ULB child, scheme head, sub-scheme (head component) and work order, and the
-- budget of each ULB by financial year (ReportsOrclBAL.6, .7 and .10).
-- Paid: a project payment (paymentstracking) that the bank posted successfully, and an A & OE /
-- IEC payment (aeoandiecpaymentstracking) whose queue row (module 'AOE and IEC Payments') the
-- bank posted successfully. A payment's financial year is that of its date (financialyearmaster,
-- else April to March). Each list sees the ULBs of the user (lms35_userulbs), sorts by
-- "column [asc|desc]" (lms35_orderby), pages by page number and size (size 0: all) and gives
-- each row the count of all rows (totalcount).
-- =============================================================================================
create or replace function lms_ut_fy(p_date timestamp) returns text
language sql stable as $$
    select coalesce((select f.name::text from financialyearmaster f where p_date::date between f.startdate and f.enddate
                      order by f.id limit 1),
                    (extract(year from p_date)::int - case when extract(month from p_date) < 4 then 1 else 0 end)::text || '-' ||
                    (extract(year from p_date)::int + case when extract(month from p_date) < 4 then 0 else 1 end)::text)
$$;

-- The year before a financial year named 'YYYY-YYYY'.
create or replace function lms_ut_prevfy(p_fy text) returns text
language sql immutable as $$
    select case when btrim(p_fy) ~ '^\d{4}-\d{4}$'
                then (left(btrim(p_fy), 4)::int - 1)::text || '-' || left(btrim(p_fy), 4) end
$$;

-- The account a ULB's limit belongs to when the limit names none: the ULB's own (no child) first.
create or replace function lms_ut_mainaccount(p_ulbid int) returns int
language sql stable as $$
    select a.accountid from accountmaster a where a.ulbid = p_ulbid order by (a.ulbchildid is not null), a.accountid limit 1
$$;

create or replace function lms_ut_paid()
returns table (kind text, paymentid int, amount numeric, paiddate timestamp, fy text, accountid int, ulbid int, childid int,
               schemeid int, subschemeid int, workorderid int)
language sql stable as $$
    select 'PROJECT', p.paymentstrackingid, p.amount, p.createddate, lms_ut_fy(p.createddate), p.debitaccountid,
           coalesce(p.ulbid, w.ulbid, a.ulbid), coalesce(nullif(p.childid, 0), w.ulbchildid, a.ulbchildid),
           coalesce(p.schemeid, w.schemeid), coalesce(p.subschemeid, w.subschemeid), p.workorderid
      from paymentstracking p
      left join workordermaster w on w.workorderid = p.workorderid
      left join accountmaster a on a.accountid = p.debitaccountid
     where upper(btrim(coalesce(p.postingstatus, ''))) in ('S', 'SUCCESS', 'SUCCESSFUL')
    union all
    select 'AOEIEC', t.aeoandiecpaymentid, t.amount, t.createddate, lms_ut_fy(t.createddate), t.ulbaccountid,
           coalesce(t.ulbid, a.ulbid), coalesce(nullif(t.childulbid, 0), a.ulbchildid), null, null, null
      from aeoandiecpaymentstracking t
      left join accountmaster a on a.accountid = t.ulbaccountid
     where exists (select 1 from transactionqueue q where q.modulename = 'AOE and IEC Payments'
                      and q.transparticular = t.aeoandiecpaymentid::text and q.status = 'S')
$$;

-- Runs one page of a report's rows (p_rows: a query over $1..$n) sorted as asked.
create or replace function lms_ut_page(p_rows text, p_sort text, p_columns text[], p_default text, p_pageno int, p_pagesize int)
returns text language sql immutable as $$
    select format('select r.*, count(*) over () as totalcount from (%s) r order by %s limit %s offset %s',
                  p_rows, lms35_orderby(p_sort, p_columns, p_default),
                  case when coalesce(p_pagesize, 0) > 0 then p_pagesize::text else 'all' end,
                  case when coalesce(p_pagesize, 0) > 0 then (greatest(coalesce(p_pageno, 1), 1) - 1) * p_pagesize else 0 end)
$$;

-- Wards: what the work orders of each ward were paid (UnUtilization is the code's own "0").
create or replace function getwardutilizationreport(v_ulb int, v_childulbid int, v_wardname text, v_wardnumber text,
    v_userid int, v_financialyear text, v_sortorder text, v_pageno int, v_pagesize int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for execute lms_ut_page(
        'select w.wardid, coalesce(p.fy, nullif(btrim($6), ''''), '''') as financialyear, coalesce(p.paid, 0) as utilization,
                w.wardname::text as wardname, w.wardnumber::text as wardnumber, m.ulbname::text as ulb, c.name::text as childname
           from wardmaster w
           join ulbmaster m on m.id = w.ulbid and m.isdelete = 0
           left join ulbchild c on c.id = w.childulbid
           left join (select o.wardid, x.fy, sum(x.amount) as paid from lms_ut_paid() x
                        join workordermaster o on o.workorderid = x.workorderid
                       where coalesce(btrim($6), '''') = '''' or x.fy = btrim($6) group by o.wardid, x.fy) p on p.wardid = w.wardid
          where w.isdelete = 0 and w.ulbid in (select lms35_userulbs($5))
            and (coalesce($1, 0) = 0 or w.ulbid = $1) and (coalesce($2, 0) = 0 or w.childulbid = $2)
            and (coalesce(btrim($3), '''') = '''' or w.wardname ilike ''%'' || btrim($3) || ''%'')
            and (coalesce(btrim($4), '''') = '''' or w.wardnumber ilike ''%'' || btrim($4) || ''%'')',
        v_sortorder, array['financialyear', 'utilization', 'wardname', 'wardnumber', 'ulb', 'childname'],
        'ulb, wardnumber, financialyear desc', v_pageno, v_pagesize)
        using v_ulb, v_childulbid, v_wardname, v_wardnumber, v_userid, v_financialyear;
end $$;

-- ULB accounts: each account's approved ULB limits of a year (a limit naming no account is the
-- ULB's main account's) against what was paid from it, in the year and between the dates.
create or replace function getulbutilizationreport(v_ulb int, v_ulbchildid int, v_accountname text, v_userid int,
    v_sortorder text, v_pageno int, v_pagesize int, v_fromdate text, v_todate text, v_financialyear text,
    p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for execute lms_ut_page(
        'with lim as (select coalesce(l.accountid, lms_ut_mainaccount(l.ulbid)) as accountid, l.financialyear::text as fy,
                             sum(l.allocatedlimit) as amount
                        from ulblimitdetail l where l.status = 1 and l.isdelete = 0 group by 1, 2),
              paid as (select x.accountid, x.fy, sum(x.amount) as amount from lms_ut_paid() x
                        where (lms_todate($7) is null or x.paiddate::date >= lms_todate($7))
                          and (lms_todate($8) is null or x.paiddate::date <= lms_todate($8)) group by 1, 2),
              k as (select accountid, fy from lim union select accountid, fy from paid)
         select a.accountid, coalesce(k.fy, nullif(btrim($9), ''''), '''') as financialyear,
                coalesce(pd.amount, 0) as utilization, a.accountname, coalesce(li.amount, 0) as allocatedlimit,
                coalesce(li.amount, 0) - coalesce(pd.amount, 0) as unutilizedamount,
                m.ulbname::text as ulb, c.name::text as childname
           from accountmaster a
           join ulbmaster m on m.id = a.ulbid and m.isdelete = 0
           left join ulbchild c on c.id = a.ulbchildid
           left join k on k.accountid = a.accountid and (coalesce(btrim($9), '''') = '''' or k.fy = btrim($9))
           left join lim li on li.accountid = a.accountid and li.fy = k.fy
           left join paid pd on pd.accountid = a.accountid and pd.fy = k.fy
          where a.ulbid in (select lms35_userulbs($4))
            and (coalesce($1, 0) = 0 or a.ulbid = $1) and (coalesce($2, 0) = 0 or a.ulbchildid = $2)
            and (coalesce($3, '''') = '''' or a.accountname = $3)',
        v_sortorder, array['financialyear', 'utilization', 'allocatedlimit', 'unutilizedamount', 'ulb', 'childname'],
        'ulb, childname nulls first, accountid, financialyear desc', v_pageno, v_pagesize)
        using v_ulb, v_ulbchildid, v_accountname, v_userid, v_sortorder, v_pageno, v_fromdate, v_todate, v_financialyear;
end $$;

-- ULB children (divisions, zones): each child's approved limit against what was paid for it.
create or replace function getulbchildutilizationreport(v_ulb int, v_ulbchildid int, v_accountname text,
    v_districtname text, v_userid int, v_sortorder text, v_pageno int, v_pagesize int, v_fromdate text, v_todate text,
    v_financialyear text, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for execute lms_ut_page(
        'with paid as (select x.childid, x.fy, sum(x.amount) as amount from lms_ut_paid() x
                        where x.childid is not null
                          and (coalesce(btrim($11), '''') = '''' or x.fy = btrim($11))
                          and (lms_todate($9) is null or x.paiddate::date >= lms_todate($9))
                          and (lms_todate($10) is null or x.paiddate::date <= lms_todate($10)) group by 1, 2)
         select c.id as childid, coalesce(pd.fy, nullif(btrim($11), ''''), '''') as financialyear,
                coalesce(pd.amount, 0) as utilization, ac.accountname, d.districtname::text as districtname,
                coalesce(cl.childlimit, 0) as allocatedlimit, m.ulbname::text as ulb, c.name::text as childname
           from ulbchild c
           join ulbmaster m on m.id = c.ulbid and m.isdelete = 0
           left join lgddistrictcode d on d.districtlgdcodeid = m.districtid
           left join ulbchildlimit cl on cl.childid = c.id
           left join lateral (select a.accountname from accountmaster a where a.ulbchildid = c.id order by a.accountid limit 1) ac on true
           left join paid pd on pd.childid = c.id
          where c.isdelete = 0 and c.ulbid in (select lms35_userulbs($5))
            and (coalesce($1, 0) = 0 or c.ulbid = $1) and (coalesce($2, 0) = 0 or c.id = $2)
            and (coalesce($3, '''') = '''' or exists (select 1 from accountmaster a where a.ulbchildid = c.id and a.accountname = $3))
            and (coalesce(btrim($4), '''') = '''' or d.districtname ilike ''%'' || btrim($4) || ''%'')',
        v_sortorder, array['financialyear', 'utilization', 'districtname', 'allocatedlimit', 'ulb', 'childname'],
        'ulb, childname, financialyear desc', v_pageno, v_pagesize)
        using v_ulb, v_ulbchildid, v_accountname, v_districtname, v_userid, v_sortorder, v_pageno, v_pagesize,
              v_fromdate, v_todate, v_financialyear;
end $$;

-- The ULB and child a scheme report is of: the chosen ones, else the user's own, else none (all).
create or replace function lms_ut_ulbname(p_ulbid int, p_userid int) returns text
language sql stable as $$
    select coalesce((select ulbname::text from ulbmaster where id = coalesce(nullif(p_ulbid, 0), lms55_userulb(p_userid))), '')
$$;
create or replace function lms_ut_childname(p_childid int, p_userid int) returns text
language sql stable as $$
    select coalesce((select name::text from ulbchild where id = coalesce(nullif(p_childid, 0), lms35_userchild(p_userid))), '')
$$;

-- Scheme heads: each head's limit against what its payments were paid in the chosen ULB and
-- child (else every ULB of the user).
create or replace function getschemeutilizationreport(v_schemename text, v_schemecode text, v_ulbid int, v_childulbid int,
    v_userid int, v_financialyear text, v_sortorder text, v_pageno int, v_pagesize int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for execute lms_ut_page(
        'with paid as (select x.schemeid, x.fy, sum(x.amount) as amount from lms_ut_paid() x
                        where x.schemeid is not null and x.ulbid in (select lms35_userulbs($5))
                          and (coalesce($3, 0) = 0 or x.ulbid = $3) and (coalesce($4, 0) = 0 or x.childid = $4)
                          and (coalesce(btrim($6), '''') = '''' or x.fy = btrim($6)) group by 1, 2)
         select h.schemeheadid, coalesce(pd.fy, nullif(btrim($6), ''''), '''') as financialyear,
                coalesce(pd.amount, 0) as utilization, h.schemename::text as schemename, h.schemelimit,
                h.schemecode::text as schemecode, lms_ut_ulbname($3, $5) as ulbname, lms_ut_childname($4, $5) as childname,
                h.officeordername::text as officeordername, h.schemelimit - coalesce(pd.amount, 0) as balance
           from schemeheadmaster h
           left join paid pd on pd.schemeid = h.schemeheadid
          where h.isdelete = 0
            and (coalesce(btrim($1), '''') = '''' or h.schemename ilike ''%'' || btrim($1) || ''%'')
            and (coalesce(btrim($2), '''') = '''' or h.schemecode ilike ''%'' || btrim($2) || ''%'')',
        v_sortorder, array['financialyear', 'utilization', 'schemename', 'schemelimit', 'schemecode', 'balance'],
        'schemename, financialyear desc', v_pageno, v_pagesize)
        using v_schemename, v_schemecode, v_ulbid, v_childulbid, v_userid, v_financialyear;
end $$;

-- Sub-schemes (head components): what each was paid; balance is what is left of its head's
-- limit after all the head's components in the same year.
create or replace function getsubschemeutilizationreport(v_schemename text, v_subschemename text, v_schemecode text,
    v_userid int, v_financialyear text, v_sortorder text, v_pageno int, v_pagesize int, v_ulbid int, v_childulbid int,
    v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for execute lms_ut_page(
        'with paid as (select x.subschemeid, x.fy, sum(x.amount) as amount from lms_ut_paid() x
                        where x.subschemeid is not null and x.ulbid in (select lms35_userulbs($4))
                          and (coalesce($9, 0) = 0 or x.ulbid = $9) and (coalesce($10, 0) = 0 or x.childid = $10)
                          and (coalesce(btrim($5), '''') = '''' or x.fy = btrim($5)) group by 1, 2),
              headpaid as (select c.schemeid, p.fy, sum(p.amount) as amount from paid p
                             join limitheadcomponent c on c.limitheadcomponentid = p.subschemeid group by 1, 2)
         select c.limitheadcomponentid, coalesce(pd.fy, nullif(btrim($5), ''''), '''') as financialyear,
                lms_ut_ulbname($9, $4) as ulbname, lms_ut_childname($10, $4) as childname,
                coalesce(pd.amount, 0) as utilization, h.schemename::text as schemename,
                c.headcomponent::text as headcomponent, h.schemecode::text as schemecode,
                h.schemelimit - coalesce(hp.amount, 0) as balance
           from limitheadcomponent c
           join schemeheadmaster h on h.schemeheadid = c.schemeid and h.isdelete = 0
           left join paid pd on pd.subschemeid = c.limitheadcomponentid
           left join headpaid hp on hp.schemeid = c.schemeid and hp.fy = coalesce(pd.fy, nullif(btrim($5), ''''))
          where c.isdelete = 0
            and (coalesce(btrim($1), '''') = '''' or h.schemename ilike ''%'' || btrim($1) || ''%'')
            and (coalesce(btrim($2), '''') = '''' or c.headcomponent ilike ''%'' || btrim($2) || ''%'')
            and (coalesce(btrim($3), '''') = '''' or h.schemecode ilike ''%'' || btrim($3) || ''%'')',
        v_sortorder, array['financialyear', 'utilization', 'schemename', 'headcomponent', 'schemecode', 'balance'],
        'schemename, headcomponent, financialyear desc', v_pageno, v_pagesize)
        using v_schemename, v_subschemename, v_schemecode, v_userid, v_financialyear, v_sortorder, v_pageno, v_pagesize,
              v_ulbid, v_childulbid;
end $$;

-- Work orders: the order's amount, what its sub work orders take of it, what was paid against it
-- and the balance; the year is the one the order was made in. v_ULB is the ULB's id or name.
create or replace function getworkorderpaymentreport(v_ulb text, v_childulbid int, v_projectname text,
    v_workordernumber text, v_userid int, v_sortorder text, v_pageno int, v_pagesize int, v_financialyear text,
    v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for execute lms_ut_page(
        'select w.workorderid, w.workordernumber::text as workordernumber, pw.workordernumber::text as parentworkordernumber,
                w.amount as woactualamount, lms55_subtotal(w.workorderid) as subwototal,
                w.amount - lms55_subtotal(w.workorderid) as workorderamount, coalesce(pd.amount, 0) as totalspendamount,
                w.amount - lms55_subtotal(w.workorderid) - coalesce(pd.amount, 0) as balanceamount,
                h.schemename::text as projectname, wd.wardname::text as wardname, coalesce(m.ulbname, w.ulb)::text as ulb,
                c.name::text as childname, w.workorderlettername::text as workorderlettername,
                lms_ut_fy(w.createddate) as financialyear,
                case when w.workorderstatus = 2 or w.closeworkorder = 1 then ''Closed'' else ''Open'' end as workorderstatus
           from workordermaster w
           join ulbmaster m on m.id = w.ulbid
           left join workordermaster pw on pw.workorderid = w.parentid
           left join schemeheadmaster h on h.schemeheadid = w.schemeid
           left join wardmaster wd on wd.wardid = w.wardid
           left join ulbchild c on c.id = w.ulbchildid
           left join (select x.workorderid, sum(x.amount) as amount from lms_ut_paid() x
                       where x.workorderid is not null group by 1) pd on pd.workorderid = w.workorderid
          where w.isdelete = 0 and w.ulbid in (select lms35_userulbs($5))
            and (coalesce(btrim($1), '''') in ('''', ''0'') or w.ulbid::text = btrim($1) or m.ulbname ilike btrim($1))
            and (coalesce($2, 0) = 0 or w.ulbchildid = $2)
            and (coalesce(btrim($3), '''') = '''' or h.schemename ilike ''%'' || btrim($3) || ''%'')
            and (coalesce(btrim($4), '''') = '''' or w.workordernumber ilike ''%'' || btrim($4) || ''%'')
            and (coalesce(btrim($6), '''') = '''' or lms_ut_fy(w.createddate) = btrim($6))',
        v_sortorder, array['workordernumber', 'woactualamount', 'workorderamount', 'totalspendamount', 'balanceamount',
                           'projectname', 'wardname', 'ulb', 'financialyear', 'workorderstatus'],
        'workorderid desc', v_pageno, v_pagesize)
        using v_ulb, v_childulbid, v_projectname, v_workordernumber, v_userid, v_financialyear;
end $$;

-- The budget of each ULB by financial year: its approved limits (sanctioned), the funds allocated
-- of them in parts (project, A & OE, IEC; monitoring is the rest), the project funds not yet
-- used, and the year before's unused A & OE, IEC and monitoring funds and what it used.
create or replace function getbudgetreportfinancialyearwise(v_userid text, v_financialyear text, v_ulbname text,
    p_cursor inout refcursor)
language plpgsql as $$
declare
    v_user int := lms_int(v_userid);
begin
    open p_cursor for
        select r.financialyear, r.ulbname, r.sanction as sanctionedamount, r.allocated as allocatedamount,
               r.allocatedproject as projectallocatedamount, r.projectoutstanding as projectoutstandingamt,
               r.allocatedanoe as aeoallocatedamount, r.allocatediec as iecallocatedamount,
               r.allocated - r.allocatedproject - r.allocatedanoe - r.allocatediec as msallocatedamt,
               coalesce(py.anoeoutstanding, 0) as pyaoeunutilizedamount, coalesce(py.iecoutstanding, 0) as pyiecunutilizedamount,
               coalesce(py.outstanding - py.anoeoutstanding - py.iecoutstanding - py.projectoutstanding, 0) as pymonitoringunutilizedamt,
               coalesce(py.allocated - py.outstanding, 0) as previousyearutilzedamount,
               count(*) over () as totalcount, coalesce(lms55_userulb(v_user), 0) as user_ulbid
          from lms35_allocationrows(v_user, null, v_financialyear) r
          left join lateral (select * from lms35_allocationrows(v_user, r.ulbid::text, lms_ut_prevfy(r.financialyear))) py on true
         where coalesce(btrim(v_ulbname), '') = '' or r.ulbname ilike '%' || btrim(v_ulbname) || '%'
         order by r.financialyear desc, r.ulbname;
end $$;

-- =============================================================================================
-- cashbook, transaction and payment reports, audit histories
-- (ReportsOrclBAL.6.cs: GetAllCashbookReport, GetAllTransactionReport and the two exports,
-- GetLimitAuditHistory; ReportsOrclBAL.8.cs: the work order and admin payee audit histories).
-- A customer's user sees his own customer's rows only, a bank user every customer's
-- (lms_usercustomer, db/30). Account numbers and names go out plain where the code shows them as read.
-- =============================================================================================

-- CashbookReportList: the cashbook entries (db/62) of an account by customer (id or name), account
-- (name or number), Dr/Cr ('' or All: both) and execution date ('dd-MM-yy'), newest first.
create or replace function cashbookreportlist(v_customer text, v_customername text, v_drcr text, v_fromdate text,
    v_todate text, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_from date := case when v_fromdate ~ '^\d{2}-\d{2}-\d{2}$' then to_date(v_fromdate, 'DD-MM-YY') else lms_rpt_date(v_fromdate) end;
    v_to   date := case when v_todate ~ '^\d{2}-\d{2}-\d{2}$' then to_date(v_todate, 'DD-MM-YY') else lms_rpt_date(v_todate) end;
begin
    open v_cursor for
        select t.cashbooktrackingid, coalesce(c.customername, '') as customer, t.customerid, t.debitaccountid as customeraccountid,
               coalesce(lms_acl_plain(a.accountname), '') as customeraccountname,
               coalesce(lms_acl_plain(a.accountnumber), '') as customeraccountnumber, t.amount, coalesce(t.comments, '') as comments,
               coalesce(t.revieweddate, t.createddate) as executiondate, coalesce(a.currentbalance, 0) as currentbalance,
               coalesce(t.drcr, '') as drcr
          from cashbooktracking t
          left join accountmaster a on a.accountid = t.debitaccountid
          left join customermaster c on c.custpkid = t.customerid
         where (coalesce(v_customer, '') in ('', '0') or t.customerid::text = v_customer or c.customername ilike '%' || v_customer || '%')
           and (coalesce(v_customername, '') = '' or lms_acl_plain(a.accountname) ilike '%' || v_customername || '%'
                or lms_acl_plain(a.accountnumber) = v_customername)
           and (coalesce(v_drcr, '') in ('', 'All', 'ALL') or upper(t.drcr) = upper(v_drcr))
           and (v_from is null or coalesce(t.revieweddate, t.createddate)::date >= v_from)
           and (v_to is null or coalesce(t.revieweddate, t.createddate)::date <= v_to)
           and lms_usercustomer(v_userid) in (0, t.customerid)
         order by coalesce(t.revieweddate, t.createddate) desc, t.cashbooktrackingid desc;
end $$;

-- The transfers sent to the bank (transactionqueue; the postings queue the debit account plain or as
-- stored) from an account (plain number; '' all) of a customer (custpkid; '' or 0 all) between two
-- dates ('dd-MM-yyyy'), newest first, numbered.
create or replace function lms_rpttx_rows(p_fromdate text, p_todate text, p_accountnumber text, p_userid int, p_customerid text)
returns table (rwnumber bigint, createddate timestamp, debitacctno text, debitaccname text, debitifsc text, txnamount numeric,
               refno text, trantype text, status text, utrnum text)
language sql stable as $$
    select row_number() over (order by q.createddate desc, q.transactionqueueid desc), q.createddate, lms_acl_plain(q.debitacctno),
           coalesce(lms_acl_plain(q.debitaccname), ''), coalesce(q.debitifsc, '')::text, q.txnamount, coalesce(q.refno, '')::text,
           coalesce(q.transactionmode, '')::text, lms_rpt_qstatus(q.status), coalesce(q.utrno, q.tranrefno, '')::text
      from transactionqueue q
      left join lateral (select a.customerid from accountmaster a where a.accountnumber in (q.debitacctno, lms_encrypt(q.debitacctno))
                          order by a.accountid limit 1) a on true
     where (coalesce(p_accountnumber, '') = '' or lms_acl_plain(q.debitacctno) = p_accountnumber)
       and (lms_rpt_date(p_fromdate) is null or q.createddate::date >= lms_rpt_date(p_fromdate))
       and (lms_rpt_date(p_todate) is null or q.createddate::date <= lms_rpt_date(p_todate))
       and (coalesce(p_customerid, '') in ('', '0') or a.customerid::text = p_customerid)
       and lms_usercustomer(p_userid) in (0, a.customerid)
$$;

-- GetTransactionReportsList: one page (page size 0: all) and the count of all that match.
create or replace function gettransactionreportslist(v_fromdate text, v_todate text, v_accountnumber text, v_userid int,
    v_customerid text, v_pageno int, v_pagesize int, v_cursor inout refcursor, v_cursor1 inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select * from lms_rpttx_rows(v_fromdate, v_todate, v_accountnumber, v_userid, v_customerid) r
         where lms_rpt_onpage(r.rwnumber, v_pageno, v_pagesize) order by r.rwnumber;
    open v_cursor1 for select count(*) as "COUNT" from lms_rpttx_rows(v_fromdate, v_todate, v_accountnumber, v_userid, v_customerid);
end $$;

-- GETTRANSACTIONREPORTSEXPORT: every row of the report (the caller adds no cursor parameter).
create or replace function gettransactionreportsexport(v_fromdate text, v_todate text, v_accountnumber text, v_userid int,
    v_customerid text, v_cursor out refcursor)
language plpgsql as $$
begin
    open v_cursor for select * from lms_rpttx_rows(v_fromdate, v_todate, v_accountnumber, v_userid, v_customerid) order by rwnumber;
end $$;

-- GETPayementREPORTSEXPORT: the payments (db/60) of a customer's account between two dates, by
-- the maker's user name and status ('' / All: any); the caller adds no cursor parameter.
create or replace function getpayementreportsexport(v_fromdate text, v_todate text, v_accountnumber text, v_userid int,
    v_customerid text, v_username text, v_status text, v_cursor out refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select p.paymentstrackingid as paymentid, p.createddate, coalesce(lms_acl_plain(da.accountnumber), '') as debitaccountnumber,
               coalesce(lms_acl_plain(da.accountname), '') as debitaccountname,
               coalesce(lms_acl_plain(coalesce(ca.accountnumber, p.creditaccountnumber)), '') as creditaccountnumber,
               coalesce(lms_acl_plain(coalesce(ca.accountname, p.addhoqcrditacname)), '') as creditaccountname,
               p.amount, coalesce(p.comments, '') as comments, p.status, coalesce(p.refnumber, '') as refno,
               coalesce(u.username, '') as username
          from paymentstracking p
          left join accountmaster da on da.accountid = p.debitaccountid
          left join accountmaster ca on ca.accountid = p.creditaccountid
          left join usermaster u on u.userid = p.userid
         where (coalesce(v_accountnumber, '') = '' or lms_acl_plain(da.accountnumber) = v_accountnumber)
           and (coalesce(v_customerid, '') in ('', '0') or p.customerid::text = v_customerid)
           and (coalesce(v_username, '') = '' or u.username ilike v_username)
           and (coalesce(v_status, '') in ('', 'All', 'ALL') or p.status ilike v_status)
           and (lms_rpt_date(v_fromdate) is null or p.createddate::date >= lms_rpt_date(v_fromdate))
           and (lms_rpt_date(v_todate) is null or p.createddate::date <= lms_rpt_date(v_todate))
           and lms_usercustomer(v_userid) in (0, p.customerid)
         order by p.createddate desc, p.paymentstrackingid desc;
end $$;

-- UDPGETLIMITAUDITHISTORY: the changes of the limits (limitconfigaudithistory, db/57) of a customer
-- (0: all) and account (plain number; 0: all), by action (code or name; '' or All: all) and day.
create or replace function udpgetlimitaudithistory(p_customerid int, p_accountnumber bigint, p_action text, p_createddate date,
    p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select a.limitconfigmasterid, coalesce(c.customername, '') as customername,
               coalesce(lms_acl_plain(l.accountnumber), '') as accountnumber, coalesce(lms_acl_plain(ac.accountname), '') as accountname,
               a.fieldname, a.oldvalue, a.newvalue, a.action, a.createddate, coalesce(lms_acl_plain(m.firstname), '') as modifiedby
          from limitconfigaudithistory a
          join limitconfigmaster l on l.limitconfigmasterid = a.limitconfigmasterid
          left join customermaster c on c.custpkid = l.customerid
          left join lateral (select x.accountname from accountmaster x where x.accountnumber = l.accountnumber order by x.accountid limit 1) ac on true
          left join usermaster m on m.userid = a.modifiedby
         where (coalesce(p_customerid, 0) = 0 or l.customerid = p_customerid)
           and (coalesce(p_accountnumber, 0) = 0 or l.accountnumber = lms57_accountnumber(p_accountnumber::text))
           and (coalesce(p_action, '') in ('', 'All', 'ALL') or a.action::text = p_action
                or lower(p_action) = case a.action when 1 then 'edit' when 2 then 'delete' when 3 then 'add' when 4 then 'upload' end)
           and (p_createddate is null or a.createddate::date = p_createddate)
         order by a.createddate desc, a.limitconfigauditid desc;
end $$;

-- UDPGetWorkOrderAuditHistory: the changes of the work orders (workorderaudithistory, db/55) of the
-- login user's ULB (none: all ULBs), as the other audit histories.
create or replace function udpgetworkorderaudithistory(v_workorderid int, v_userloginid int, v_createddate date,
    v_workordernumber text, v_action int, v_pageno int, v_pagesize int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select * from (
        select w.workordernumber, a.fieldname, a.oldvalue, a.newvalue, a.action, a.createddate,
               coalesce(m.firstname, '') as modifiedby,
               row_number() over (order by a.createddate desc, a.id desc) as rn, count(*) over () as totalcount
          from workorderaudithistory a
          join workordermaster w on w.workorderid = a.workorderid
          left join usermaster m on m.userid = a.modifiedby
         where (coalesce(v_workorderid, 0) = 0 or a.workorderid = v_workorderid)
           and (coalesce(lms55_userulb(v_userloginid), 0) = 0 or w.ulbid = lms55_userulb(v_userloginid))
           and (v_createddate is null or a.createddate::date = v_createddate)
           and (coalesce(v_workordernumber, '') = '' or w.workordernumber ilike '%' || v_workordernumber || '%')
           and (v_action is null or a.action = v_action)) x
     where lms_rpt_onpage(x.rn, v_pageno, v_pagesize) order by x.rn;
end $$;

-- UDPGetAdminPayeeAuditHistory (bound by name): the admin expense payments pay the payees of
-- payeemaster (GETADMINEXPENSEPAYEE, db/62), so their changes are payeeaudithistory's (db/50).
create or replace function udpgetadminpayeeaudithistory(v_adminpayeeid int, v_userloginid int, v_payename text, v_action int,
    v_pageno int, v_pagesize int, v_createddate date, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select * from (
        select p.payeename, a.fieldname, a.oldvalue, a.newvalue, a.action, a.createddate,
               coalesce(m.firstname, '') as modifiedby,
               row_number() over (order by a.createddate desc, a.payeeauditid desc) as rn, count(*) over () as totalcount
          from payeeaudithistory a
          join payeemaster p on p.payeeid = a.payeeid
          left join usermaster m on m.userid = a.createdby
         where (coalesce(v_adminpayeeid, 0) = 0 or a.payeeid = v_adminpayeeid)
           and (v_createddate is null or a.createddate::date = v_createddate)
           and (coalesce(v_payename, '') = '' or p.payeename = v_payename)
           and (v_action is null or a.action = v_action)) x
     where lms_rpt_onpage(x.rn, v_pageno, v_pagesize) order by x.rn;
end $$;
