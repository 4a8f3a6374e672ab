-- Limits (api/LimitMasterApi), DP limits (api/DPLimitMasterApi) and the agency-wise details that
-- read them (api/AgencyWiseDetailsApi: head components, details, report, utilised amount).
--
-- This area owns: the limit configuration of an agency's account (limitconfigmaster; a limit
-- upload lands there too, its import in importdetails of db/30_customers.sql), the limits of its
-- scheme-head components (headwiselimitconfiguration) and the DP (drawing power) limits that are
-- set as OD limits at the bank (dplimitmaster). It reads customers, accounts, users, scheme heads
-- and their components (db/30, 40, 20/32, 45).
--
-- Review status (maker-checker, as in the other masters):
--   1 new, awaiting approval    2 new approved     3 new rejected
--   4 edit awaiting approval    5 edit approved    6 edit rejected (the old values come back)
--   7 delete awaiting approval  8 delete approved (the row is deleted)   9 delete rejected
-- Account numbers are kept as the account master keeps them (encrypted with clsEncr); a caller
-- may give one plain or encrypted.

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------
create table if not exists limitconfigmaster (
    limitconfigmasterid serial primary key,
    customerid          int not null,
    transfertype        varchar(50),
    transfertypedesc    varchar(100),
    tenure              int,
    tenuredesc          varchar(50),              -- the frequency: Yearly, Daily, ...
    accountnumber       text not null,            -- encrypted, as in accountmaster
    amount              bigint not null default 0, -- the expenditure limit
    financialyear       int not null,
    month               varchar(20),
    quarter             varchar(20),
    officeorderfilename varchar(300),
    folderpath          varchar(500),
    officeordernumber   varchar(50),
    remarks             varchar(500),
    controlsum          bigint not null default 0,
    totallimit          bigint not null default 0,
    childagencylimit    bigint not null default 0,
    -- the values before the pending edit (restored when it is rejected)
    oldlimit            bigint,
    oldcontrolsum       bigint,
    oldtotallimit       bigint,
    oldchildagencylimit bigint,
    pfmsstatus          varchar(50),
    information         varchar(500),
    reviewstatus        int not null default 1,
    isdelete            int not null default 0,
    createdby           int,
    createddate         timestamp not null default localtimestamp,
    updatedby           int,
    updateddate         timestamp
);
create index if not exists limitconfigmaster_customer_idx on limitconfigmaster (customerid) where isdelete = 0;

-- What each save and delete of a limit changed (read by the reports' limit audit): action 3 add, 1 edit, 2 delete.
create table if not exists limitconfigaudithistory (
    limitconfigauditid  serial primary key,
    limitconfigmasterid int not null,
    fieldname           varchar(100) not null,
    oldvalue            text,
    newvalue            text,
    action              int not null,
    modifiedby          int,
    createddate         timestamp not null default localtimestamp
);

create table if not exists headwiselimitconfiguration (
    headwiselimitconfigurationid serial primary key,
    limitconfigmasterid          int not null references limitconfigmaster (limitconfigmasterid),
    limitheadcomponentid         int,
    schemeid                     int,              -- the scheme head (schemeheadmaster)
    headcomponent                varchar(200),
    headwiselimitamount          numeric(20, 2) not null default 0,
    utilizedamount               numeric(20, 2) not null default 0,
    remark                       varchar(500),
    status                       int not null default 0,
    reviewstatus                 int not null default 1,
    isdelete                     int not null default 0,
    createdby                    int,
    createddate                  timestamp not null default localtimestamp,
    updatedby                    int,
    updateddate                  timestamp
);
create index if not exists headwiselimit_limit_idx on headwiselimitconfiguration (limitconfigmasterid) where isdelete = 0;

-- A DP limit: the unutilised limit of an account to be set as its OD limit at the bank. status is
-- Pending until the OD limit maintenance call answers (Success, Failed, Posting Error).
create table if not exists dplimitmaster (
    id              serial primary key,
    ulbid           int,
    accountnumber   text not null,                -- encrypted
    unutilisedlimit numeric(20, 2) not null default 0,
    refnum          varchar(50),
    status          varchar(50) not null default 'Pending',
    limitstatus     varchar(500),
    requestbody     text,
    responsebody    text,
    errorbody       text,
    createdby       int,
    createdon       timestamp not null default localtimestamp,
    reinitiatedby   int,
    reinitiatedon   timestamp
);
create index if not exists dplimitmaster_created_idx on dplimitmaster (createdon);

-- ---------------------------------------------------------------------------------------------
-- Helpers
-- ---------------------------------------------------------------------------------------------
-- An account number as the account master keeps it (the given one when no account has it).
create or replace function lms57_accountnumber(p text) returns text
language sql stable as $$
    select coalesce((select a.accountnumber from accountmaster a
                      where a.accountnumber in (btrim(p), lms_encrypt(btrim(p))) order by a.accountid limit 1),
                    btrim(p))
$$;

-- A date given as text (yyyy-mm-dd, dd-mm-yyyy or dd/mm/yyyy); null when empty or not a date.
create or replace function lms57_date(p text) returns date
language plpgsql immutable as $$
begin
    if p is null or btrim(p) = '' then return null; end if;
    if btrim(p) ~ '^\d{1,2}[-/]\d{1,2}[-/]\d{4}' then
        return to_date(substring(btrim(p) from 1 for 10), 'DD-MM-YYYY');
    end if;
    return btrim(p)::date;
exception when others then
    return null;
end $$;

-- The rows of limits as the lists read them.
create or replace function lms57_limitrows(p_customerid int)
returns table (limitconfigmasterid int, customerid int, customername varchar, transfertype varchar,
               transfertypedesc varchar, tenure int, tenuredesc varchar, financialyear int, amount bigint,
               accountname text, accountnumber text, createddate text, createdby int, updateddate text,
               updateby int, createupdatedname text, reviewstatus int, pfmsstatus varchar, information varchar,
               month varchar, quarter varchar, officeorderfilename varchar, folderpath varchar,
               officeordernumber varchar, remarks varchar, oldlimit bigint, controlsum bigint, totallimit bigint,
               childagencylimit bigint, oldcontrolsum bigint, oldtotallimit bigint, oldchildagencylimit bigint)
language sql stable as $$
    select l.limitconfigmasterid, l.customerid, c.customername, l.transfertype, l.transfertypedesc, l.tenure,
           l.tenuredesc, l.financialyear, l.amount,
           (select a.accountname from accountmaster a where a.accountnumber = l.accountnumber order by a.accountid limit 1),
           l.accountnumber, to_char(l.createddate, 'YYYY-MM-DD HH24:MI:SS'), coalesce(l.createdby, 0),
           to_char(l.updateddate, 'YYYY-MM-DD HH24:MI:SS'), l.updatedby,
           coalesce(lms_username(coalesce(l.updatedby, l.createdby)), ''), l.reviewstatus, l.pfmsstatus,
           l.information, l.month, l.quarter, l.officeorderfilename, l.folderpath, l.officeordernumber, l.remarks,
           l.oldlimit, l.controlsum, l.totallimit, l.childagencylimit, l.oldcontrolsum, l.oldtotallimit,
           l.oldchildagencylimit
      from limitconfigmaster l left join customermaster c on c.custpkid = l.customerid
     where l.isdelete = 0 and (coalesce(p_customerid, 0) = 0 or l.customerid = p_customerid)
$$;

-- ---------------------------------------------------------------------------------------------
-- Limits: save (maker and checker), list, export, accounts, delete, office order
-- ---------------------------------------------------------------------------------------------
-- SaveLimitConfig: a new limit (id 0), an edit (review status 4) or the checker's decision on one
-- (2, 3, 5, 6). Answers iserror/errormessage, or the id, the account's codes and the old limit.
create or replace function savelimitconfig(p_customerid int, p_transfertype text, p_transfertypedesc text,
    p_tenure int, p_accountnumber text, p_amount bigint, p_tenuredesc text, p_loginuserid int,
    p_limitconfigmasterid int, p_reviewstatus int, p_financialyr text, p_month text, p_quarter text,
    p_officeorderfilename text, p_folderpath text, p_officeorderno text, p_remarks text, p_controlsum bigint,
    p_totallimit bigint, p_childagencylimit bigint, v_outcursor inout refcursor)
language plpgsql as $$
declare
    v_id int := coalesce(p_limitconfigmasterid, 0);
    v_review int := coalesce(nullif(p_reviewstatus, 0), case when coalesce(p_limitconfigmasterid, 0) = 0 then 1 else 4 end);
    v_account text := lms57_accountnumber(p_accountnumber);
    v_year int;
    l limitconfigmaster%rowtype;
    o limitconfigmaster%rowtype;
    msg text;
begin
    begin
        v_year := nullif(btrim(p_financialyr), '')::int;
    exception when others then v_year := null;
    end;
    if v_id <> 0 then
        select * into l from limitconfigmaster where limitconfigmasterid = v_id and isdelete = 0;
        if not found then msg := 'Limit does not exist'; end if;
        o := l;
    end if;
    if msg is null and (v_id = 0 or v_review = 4) then
        if coalesce(p_customerid, 0) = 0 or coalesce(btrim(p_accountnumber), '') = '' or v_year is null then
            msg := 'Customer, account number and financial year are required';
        elsif not exists (select 1 from accountmaster where accountnumber = v_account and customerid = p_customerid) then
            msg := 'Account number does not belong to the customer';
        elsif exists (select 1 from limitconfigmaster where isdelete = 0 and limitconfigmasterid <> v_id
                         and accountnumber = v_account and financialyear = v_year
                         and coalesce(tenuredesc, '') = coalesce(p_tenuredesc, '')) then
            msg := 'Limit already exists for this account and financial year';
        end if;
    end if;
    if msg is not null then
        open v_outcursor for select 1 as iserror, msg as errormessage;
        return;
    end if;

    if v_id = 0 then
        insert into limitconfigmaster (customerid, transfertype, transfertypedesc, tenure, tenuredesc, accountnumber,
               amount, financialyear, month, quarter, officeorderfilename, folderpath, officeordernumber, remarks,
               controlsum, totallimit, childagencylimit, oldlimit, reviewstatus, createdby)
        values (p_customerid, p_transfertype, p_transfertypedesc, p_tenure, p_tenuredesc, v_account,
               coalesce(p_amount, 0), v_year, p_month, p_quarter, p_officeorderfilename, p_folderpath,
               p_officeorderno, p_remarks, coalesce(p_controlsum, 0), coalesce(p_totallimit, 0),
               coalesce(p_childagencylimit, 0), 0, v_review, p_loginuserid)
        returning * into l;
    elsif v_review = 4 then
        update limitconfigmaster
           set oldlimit = amount, oldcontrolsum = controlsum, oldtotallimit = totallimit,
               oldchildagencylimit = childagencylimit,
               transfertype = p_transfertype, transfertypedesc = p_transfertypedesc, tenure = p_tenure,
               tenuredesc = p_tenuredesc, accountnumber = v_account, amount = coalesce(p_amount, 0),
               financialyear = v_year, month = p_month, quarter = p_quarter,
               officeorderfilename = coalesce(nullif(p_officeorderfilename, ''), officeorderfilename),
               folderpath = coalesce(nullif(p_folderpath, ''), folderpath),
               officeordernumber = p_officeorderno, remarks = p_remarks, controlsum = coalesce(p_controlsum, 0),
               totallimit = coalesce(p_totallimit, 0), childagencylimit = coalesce(p_childagencylimit, 0),
               reviewstatus = 4, updatedby = p_loginuserid, updateddate = localtimestamp
         where limitconfigmasterid = v_id
        returning * into l;
    elsif v_review = 6 then
        update limitconfigmaster
           set amount = coalesce(oldlimit, amount), controlsum = coalesce(oldcontrolsum, controlsum),
               totallimit = coalesce(oldtotallimit, totallimit),
               childagencylimit = coalesce(oldchildagencylimit, childagencylimit),
               reviewstatus = 6, updatedby = p_loginuserid, updateddate = localtimestamp
         where limitconfigmasterid = v_id
        returning * into l;
    else
        update limitconfigmaster set reviewstatus = v_review, updatedby = p_loginuserid, updateddate = localtimestamp
         where limitconfigmasterid = v_id
        returning * into l;
    end if;
    insert into limitconfigaudithistory (limitconfigmasterid, fieldname, oldvalue, newvalue, action, modifiedby)
    select l.limitconfigmasterid, f.name, f.ov, f.nv, case when v_id = 0 then 3 else 1 end, p_loginuserid
      from (values ('Limit', o.amount::text, l.amount::text), ('Control Sum', o.controlsum::text, l.controlsum::text),
                   ('Total Limit', o.totallimit::text, l.totallimit::text), ('Frequency', o.tenuredesc::text, l.tenuredesc::text),
                   ('Financial Year', o.financialyear::text, l.financialyear::text)) f(name, ov, nv)
     where (v_id = 0 or v_review = 4) and f.ov is distinct from f.nv;

    open v_outcursor for
        select 0 as iserror, '' as errormessage, l.limitconfigmasterid as "currentId",
               coalesce(a.cd, '') as cd, coalesce(a.dstcd, '') as "DSTCD", coalesce(a.prvccd, '') as "PrvcCd",
               coalesce(l.oldlimit, 0) as "OLDLIMIT"
          from (select 1) x left join lateral (select * from accountmaster where accountnumber = l.accountnumber
                                               order by accountid limit 1) a on true;
end $$;

-- GetlimitConfig: the customer's limits (0: every customer), a page (size 0: all), and the count.
create or replace function getlimitconfig(p_customerid int, p_pageno int, p_pagesize int,
    p_cursor inout refcursor, p_cursor2 inout refcursor)
language plpgsql as $$
declare
    v_size int := coalesce(nullif(p_pagesize, 0), 2147483647);
begin
    open p_cursor for
        select limitconfigmasterid as "LIMITCONFIGMASTERID", customerid as "CUSTOMERID", customername as "CUSTOMERNAME",
               transfertype as "TRANSFERTYPE", transfertypedesc as "TRANSFERTYPEDESC", tenure as "TENURE",
               tenuredesc as "TENUREDESC", financialyear as "FINANCIALYEAR", amount as "AMOUNT",
               accountname as "ACCOUNTNAME", accountnumber as "ACCOUNTNUMBER", createddate as "CREATEDDATE",
               createdby as "CREATEDBY", updateddate as "UPDATEDDATE", updateby as "UPDATEBY",
               createupdatedname as "CREATEUPDATEDNAME", reviewstatus as "REVIEWSTATUS", pfmsstatus as "PFMSSTATUS",
               information as "Information", month as "Month", quarter as "Quarter",
               officeorderfilename as "OfficeOrderFileName", folderpath as "FOLDERPATH",
               officeordernumber as "OFFICEORDERNUMBER", remarks as "REMARKS", oldlimit as "OLDLIMIT",
               controlsum as "ControlSum", totallimit as "Totallimit", childagencylimit as "ChildAgencyLimit",
               oldcontrolsum as "OLDCONTROLSUM", oldtotallimit as "OLDTOTALLIMIT", oldchildagencylimit as "OLDCHILDAGENCYLIMIT"
          from lms57_limitrows(p_customerid)
         order by limitconfigmasterid desc
        offset greatest(coalesce(p_pageno, 1) - 1, 0) * (case when v_size = 2147483647 then 0 else v_size end)
         limit v_size;
    open p_cursor2 for select count(*) as "COUNT" from lms57_limitrows(p_customerid);
end $$;

-- GETLIMITCONFIGEXPORT: every limit of the customer (0: every customer).
create or replace function getlimitconfigexport(p_customerid int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select limitconfigmasterid as "LIMITCONFIGMASTERID", customerid as "CUSTOMERID", transfertype as "TRANSFERTYPE",
               transfertypedesc as "TRANSFERTYPEDESC", tenure as "TENURE", tenuredesc as "TENUREDESC",
               financialyear as "FINANCIALYEAR", amount as "AMOUNT", accountname as "ACCOUNTNAME",
               accountnumber as "ACCOUNTNUMBER", createddate as "CREATEDDATE", createdby as "CREATEDBY",
               updateby as "UPDATEBY", createupdatedname as "CREATEUPDATEDNAME", reviewstatus as "REVIEWSTATUS",
               pfmsstatus as "PFMSSTATUS", information as "Information", month as "Month", quarter as "Quarter",
               officeorderfilename as "OfficeOrderFileName", folderpath as "FOLDERPATH",
               officeordernumber as "OFFICEORDERNUMBER", remarks as "REMARKS", oldlimit as "OLDLIMIT",
               controlsum as "ControlSum", totallimit as "Totallimit", childagencylimit as "ChildAgencyLimit"
          from lms57_limitrows(p_customerid)
         order by limitconfigmasterid desc;
end $$;

-- GETLIMITCONFIGPagi1: the limits of the search form; an empty filter (null, 0, '0') matches all.
-- Each row carries the count of all matching rows.
create or replace function getlimitconfigpagi1(p_customerid int, v_userid int, v_pageno int, v_pagesize int,
    v_transfertype text, v_tenure int, v_finyr text, v_accountnumber text, v_amount int, v_officeorderno text,
    p_cursor inout refcursor, p_cursor2 inout refcursor)
language plpgsql as $$
declare
    v_size int := coalesce(nullif(v_pagesize, 0), 2147483647);
begin
    open p_cursor for
        with m as (
            select * from lms57_limitrows(p_customerid) r
             where lms_misccustomervisible(v_userid, r.customerid)
               and (v_transfertype is null or r.transfertype = v_transfertype)
               and (coalesce(v_tenure, 0) = 0 or r.tenure = v_tenure)
               and (coalesce(nullif(btrim(v_finyr), ''), '0') = '0' or r.financialyear::text = btrim(v_finyr))
               and (v_accountnumber is null or r.accountnumber = lms57_accountnumber(v_accountnumber))
               and (coalesce(v_amount, 0) = 0 or r.amount = v_amount)
               and (coalesce(nullif(btrim(v_officeorderno), ''), '0') = '0' or r.officeordernumber = btrim(v_officeorderno)))
        select limitconfigmasterid as "LIMITCONFIGMASTERID", customerid as "CUSTOMERID", transfertype as "TRANSFERTYPE",
               transfertypedesc as "TRANSFERTYPEDESC", tenure as "TENURE", tenuredesc as "TENUREDESC",
               financialyear as "FINANCIALYEAR", amount as "AMOUNT", accountnumber as "ACCOUNTNUMBER",
               createddate as "CREATEDDATE", createdby as "CREATEDBY", reviewstatus as "REVIEWSTATUS",
               pfmsstatus as "PFMSSTATUS", information as "Information", month as "Month", quarter as "Quarter",
               officeorderfilename as "OfficeOrderFileName", folderpath as "FOLDERPATH",
               officeordernumber as "OFFICEORDERNUMBER", remarks as "REMARKS", oldlimit as "OLDLIMIT",
               (select count(*) from m) as "TotalCount"
          from m
         order by limitconfigmasterid desc
        offset greatest(coalesce(v_pageno, 1) - 1, 0) * (case when v_size = 2147483647 then 0 else v_size end)
         limit v_size;
    open p_cursor2 for select 0 as "TotalCount" where false;
end $$;

-- GETAccountNumbersLimits: the approved, active accounts of the customer (as stored: encrypted).
create or replace function getaccountnumberslimits(p_userid int, p_customerid int) returns setof refcursor
language plpgsql as $$
declare c refcursor;
begin
    open c for
        select a.accountid as "AccountId", a.accountnumber as "AccountNumber",
               coalesce(a.bankname, b.bankname, '') as "BankName", coalesce(b.ifsccode, '') as "IFSC",
               coalesce(a.contactperson, '') as "ACHName", coalesce(a.mobilenumber, '') as "ACHMobile",
               c2.customername as "CustomerName"
          from accountmaster a
          join customermaster c2 on c2.custpkid = a.customerid
          left join branchmaster b on b.branchid = a.branchid
         where a.customerid = p_customerid and a.accountstatus = 1 and a.reviewstatus in (2, 5, 6, 8, 9)
           and lms_misccustomervisible(p_userid, a.customerid)
         order by a.accountid;
    return next c;
end $$;

-- DeleteLimitConfig: 7 asks to delete, 9 refuses it, anything else deletes (with its head limits).
create or replace function deletelimitconfig(p_limitconfigmasterid int, p_loginuserid int, p_reviewstatus int)
returns int language plpgsql as $$
declare n int;
begin
    if coalesce(p_reviewstatus, 0) in (7, 9) then
        update limitconfigmaster set reviewstatus = p_reviewstatus, updatedby = p_loginuserid, updateddate = localtimestamp
         where limitconfigmasterid = p_limitconfigmasterid and isdelete = 0;
    else
        update limitconfigmaster set isdelete = 1, reviewstatus = 8, updatedby = p_loginuserid, updateddate = localtimestamp
         where limitconfigmasterid = p_limitconfigmasterid and isdelete = 0;
        insert into limitconfigaudithistory (limitconfigmasterid, fieldname, oldvalue, action, modifiedby)
        select limitconfigmasterid, 'Limit', amount::text, 2, p_loginuserid from limitconfigmaster
         where limitconfigmasterid = p_limitconfigmasterid and found;
        update headwiselimitconfiguration set isdelete = 1, updateddate = localtimestamp
         where limitconfigmasterid = p_limitconfigmasterid;
    end if;
    get diagnostics n = row_count;
    return n;
end $$;

-- UPDATEFOLDERPATHINLIMITCONFIG: the office order letter of a limit.
create or replace function updatefolderpathinlimitconfig(v_limitconfgiid int, v_filename text, v_folderpath text)
returns int language plpgsql as $$
declare n int;
begin
    update limitconfigmaster set officeorderfilename = v_filename, folderpath = v_folderpath, updateddate = localtimestamp
     where limitconfigmasterid = v_limitconfgiid;
    get diagnostics n = row_count;
    return n;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Limit upload (UploadLimitFromService)
-- ---------------------------------------------------------------------------------------------
-- IfLimitAlreadyExists: the live limit of the account for that frequency and year, if any.
create or replace function iflimitalreadyexists(v_accountnumber text, v_customerid int, v_frequency text,
    v_financialyear text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select limitconfigmasterid as "LIMITCONFIGMASTERID" from limitconfigmaster
         where isdelete = 0 and accountnumber = lms57_accountnumber(v_accountnumber)
           and lower(coalesce(tenuredesc, '')) = lower(coalesce(v_frequency, ''))
           and financialyear::text = btrim(v_financialyear)
         order by limitconfigmasterid limit 1;
end $$;

-- UPLOADLIMITCHECK: a total limit must be above 0, and the customer's scheme head (when it has a
-- limit) must hold the file's total limits beside the total limits its agencies have for that year.
create or replace function uploadlimitcheck(p_accountnumber text, p_customerid text, p_tenuredesc text,
    p_financialyr text, p_totallimit int, p_totallimitoffile bigint, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_head int;
    v_headlimit bigint;
    v_used bigint;
    msg text;
begin
    select c.schemeheadid into v_head from customermaster c where c.custpkid = nullif(btrim(p_customerid), '')::int;
    select h.schemelimit into v_headlimit from schemeheadmaster h where h.schemeheadid = v_head and h.isdelete = 0;
    if coalesce(p_totallimit, 0) <= 0 then
        msg := 'Total Limit should be greater than 0';
    elsif coalesce(v_headlimit, 0) > 0 then
        select coalesce(sum(l.totallimit), 0) into v_used
          from limitconfigmaster l join customermaster c on c.custpkid = l.customerid
         where l.isdelete = 0 and c.schemeheadid = v_head and l.financialyear::text = btrim(p_financialyr);
        if v_used + coalesce(p_totallimitoffile, 0) > v_headlimit then
            msg := 'Total Limit exceeds the scheme limit ' || v_headlimit;
        end if;
    end if;
    open v_cursor for select case when msg is null then 0 else 1 end as iserror, coalesce(msg, '') as errormessage;
end $$;

-- UDPUploadLimitConfig: the valid rows of an upload become limits awaiting approval; answers how
-- many were stored (msg).
create or replace function udpuploadlimitconfig(v_uploadlimitconfigxml text, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    r xml;
    n int := 0;
    v text;
begin
    foreach r in array xpath('/UploadLimitConfig/Rows', v_uploadlimitconfigxml::xml) loop
        insert into limitconfigmaster (customerid, tenuredesc, transfertypedesc, accountnumber, amount, financialyear,
               month, quarter, controlsum, totallimit, childagencylimit, remarks, oldlimit, reviewstatus, createdby)
        select (x.f[1])::int, x.f[2], x.f[3], lms57_accountnumber(x.f[4]), coalesce(nullif(x.f[5], '')::bigint, 0),
               (x.f[6])::int, nullif(x.f[7], ''), nullif(x.f[8], ''), coalesce(nullif(x.f[9], '')::bigint, 0),
               coalesce(nullif(x.f[10], '')::bigint, 0), coalesce(nullif(x.f[11], '')::bigint, 0), nullif(x.f[12], ''),
               0, 1, v_userid
          from (select array[(xpath('/Rows/CustomerId/text()', r))[1]::text, (xpath('/Rows/Frequency/text()', r))[1]::text,
                             (xpath('/Rows/StructureType/text()', r))[1]::text, (xpath('/Rows/AccountNumber/text()', r))[1]::text,
                             (xpath('/Rows/Amount/text()', r))[1]::text, (xpath('/Rows/FinancialYear/text()', r))[1]::text,
                             (xpath('/Rows/Month/text()', r))[1]::text, (xpath('/Rows/Quarter/text()', r))[1]::text,
                             (xpath('/Rows/ControlSum/text()', r))[1]::text, (xpath('/Rows/TotalLimit/text()', r))[1]::text,
                             (xpath('/Rows/ChildAgencyLimit/text()', r))[1]::text, (xpath('/Rows/Remarks/text()', r))[1]::text] as f) x;
        insert into limitconfigaudithistory (limitconfigmasterid, fieldname, newvalue, action, modifiedby)
        select limitconfigmasterid, 'Limit', amount::text, 4, v_userid from limitconfigmaster
         where limitconfigmasterid = currval(pg_get_serial_sequence('limitconfigmaster', 'limitconfigmasterid'));
        n := n + 1;
    end loop;
    open v_cursor for select n as msg;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Head-wise limits: save, list, delete; the components of a scheme head
-- ---------------------------------------------------------------------------------------------
create or replace function addupdateheadwiselimit(v_headwiselimitconfigurationid int, v_limitconfigmasterid int,
    v_limitheadcomponentid int, v_schemeid int, v_headcomponent text, v_headwiselimitamount numeric,
    v_status int, v_loginuserid int, v_reviewstatus int)
returns int language plpgsql as $$
declare v_id int := coalesce(v_headwiselimitconfigurationid, 0);
begin
    if v_id = 0 then
        insert into headwiselimitconfiguration (limitconfigmasterid, limitheadcomponentid, schemeid, headcomponent,
               headwiselimitamount, status, reviewstatus, createdby)
        values (v_limitconfigmasterid, v_limitheadcomponentid, v_schemeid,
                coalesce(nullif(v_headcomponent, ''), (select headcomponent from limitheadcomponent
                                                        where limitheadcomponentid = v_limitheadcomponentid)),
                coalesce(v_headwiselimitamount, 0), coalesce(v_status, 0), coalesce(nullif(v_reviewstatus, 0), 1),
                v_loginuserid)
        returning headwiselimitconfigurationid into v_id;
    else
        update headwiselimitconfiguration
           set limitheadcomponentid = coalesce(v_limitheadcomponentid, limitheadcomponentid),
               schemeid = coalesce(v_schemeid, schemeid),
               headcomponent = coalesce(nullif(v_headcomponent, ''), headcomponent),
               headwiselimitamount = coalesce(v_headwiselimitamount, headwiselimitamount),
               status = coalesce(v_status, status), reviewstatus = coalesce(nullif(v_reviewstatus, 0), reviewstatus),
               updatedby = v_loginuserid, updateddate = localtimestamp
         where headwiselimitconfigurationid = v_id;
    end if;
    return v_id;
end $$;

create or replace function getheadlimitconfig(v_limitconfigmasterid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select h.headwiselimitconfigurationid as "HEADWISELIMITCONFIGURATIONID", h.limitconfigmasterid as "LIMITCONFIGMASTERID",
               h.headwiselimitamount as "HEADWISELIMITAMOUNT", h.headcomponent as "HEADCOMPONENT",
               coalesce(h.schemeid, 0) as "SCHEMEID", coalesce(s.schemename, '') as "SCHEMENAME", h.status as "STATUS",
               coalesce(lms_username(h.createdby), '') as "CREATEDBY", to_char(h.createddate, 'YYYY-MM-DD HH24:MI:SS') as "CREATEDDATE",
               coalesce(lms_username(h.updatedby), '') as "UPDATEDBY", to_char(h.updateddate, 'YYYY-MM-DD HH24:MI:SS') as "UPDATEDDATE",
               h.reviewstatus as "REVIEWSTATUS"
          from headwiselimitconfiguration h left join schemeheadmaster s on s.schemeheadid = h.schemeid
         where h.limitconfigmasterid = v_limitconfigmasterid and h.isdelete = 0
         order by h.headwiselimitconfigurationid;
end $$;

-- DELETEHEADWISELIMIT: 7 asks to delete, 9 refuses it, anything else deletes.
create or replace function deleteheadwiselimit(v_headwiselimitconfigurationid int, v_reviewstatus int)
returns int language plpgsql as $$
declare n int;
begin
    update headwiselimitconfiguration
       set isdelete = case when coalesce(v_reviewstatus, 0) in (7, 9) then 0 else 1 end,
           reviewstatus = case when coalesce(v_reviewstatus, 0) in (7, 9) then v_reviewstatus else 8 end,
           updateddate = localtimestamp
     where headwiselimitconfigurationid = v_headwiselimitconfigurationid and isdelete = 0;
    get diagnostics n = row_count;
    return n;
end $$;

-- GETLIMITHEADCOMPONENTSLIST with a scheme head (0: every head) and an agency name (the components
-- that agency's limits are given for); the one-cursor form for the scheme heads is db/45_schemes.sql.
create or replace function getlimitheadcomponentslist(v_schemeheadid int, v_cname text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select c.limitheadcomponentid as "LimitHeadComponentId", c.headcomponent as "HeadComponent"
          from limitheadcomponent c join schemeheadmaster h on h.schemeheadid = c.schemeid
         where c.isdelete = 0 and h.isdelete = 0
           and (coalesce(v_schemeheadid, 0) = 0 or c.schemeid = v_schemeheadid)
           and (v_cname is null or exists (
                   select 1 from headwiselimitconfiguration w
                     join limitconfigmaster l on l.limitconfigmasterid = w.limitconfigmasterid
                     join customermaster cu on cu.custpkid = l.customerid
                    where w.limitheadcomponentid = c.limitheadcomponentid and w.isdelete = 0 and l.isdelete = 0
                      and lower(cu.customername) = lower(btrim(v_cname))))
         order by c.headcomponent, c.limitheadcomponentid;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Agency-wise details: the head-wise limits of the agencies with what is used of them
-- ---------------------------------------------------------------------------------------------
-- p_all: every live limit, those with no head-wise limit too (the report).
create or replace function lms57_agencyrows(p_agency text, p_account text, p_head text, p_userid int, p_all boolean)
returns table (custpkid int, limitconfigmasterid int, customername varchar, headcomponent varchar, accountnumber text,
               accountname text, amount bigint, componentamount bigint, utilizedamount bigint, remark varchar,
               headwiselimitconfigurationid int)
language plpgsql stable as $$
#variable_conflict use_column
begin
    return query
    select c.custpkid, l.limitconfigmasterid, c.customername, coalesce(h.headcomponent, ''), l.accountnumber,
           (select a.accountname from accountmaster a where a.accountnumber = l.accountnumber order by a.accountid limit 1),
           l.amount, coalesce(h.headwiselimitamount, 0)::bigint, coalesce(h.utilizedamount, 0)::bigint,
           coalesce(h.remark, l.remarks), h.headwiselimitconfigurationid
      from limitconfigmaster l
      join customermaster c on c.custpkid = l.customerid
      left join headwiselimitconfiguration h on h.limitconfigmasterid = l.limitconfigmasterid and h.isdelete = 0
     where l.isdelete = 0 and (p_all or h.headwiselimitconfigurationid is not null)
       and (p_agency is null or lower(c.customername) = lower(btrim(p_agency)))
       and (p_account is null or l.accountnumber = lms57_accountnumber(p_account))
       and (p_head is null or lower(h.headcomponent) = lower(btrim(p_head)))
       and (p_userid is null or lms_misccustomervisible(p_userid, c.custpkid))
     order by c.customername, l.limitconfigmasterid, h.headwiselimitconfigurationid;
end $$;

create or replace function getallagencywisedetails(v_agencyname text, v_accountnumber text, v_headcomponent text,
    v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select custpkid as "CUSTPKID", limitconfigmasterid as "LIMITCONFIGMASTERID", customername as "CUSTOMERNAME",
               headcomponent as "HEADCOMPONENT", accountnumber as "ACCOUNTNUMBER", accountname as "ACCOUNTNAME",
               amount as "AMOUNT", componentamount as "COMPONENTAMOUNT", utilizedamount as "UtilizedAmount",
               remark as "REMARK", headwiselimitconfigurationid as "HEADWISELIMITCONFIGURATIONID"
          from lms57_agencyrows(v_agencyname, v_accountnumber, v_headcomponent, v_userid, false);
end $$;

create or replace function fngetreportsp(v_agencyname text, v_accountnumber text, v_headcomponent text,
    v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select custpkid as "CUSTPKID", limitconfigmasterid as "LIMITCONFIGMASTERID", customername as "CUSTOMERNAME",
               headcomponent as "HEADCOMPONENT", accountnumber as "ACCOUNTNUMBER", amount as "AMOUNT",
               componentamount as "COMPONENTAMOUNT", utilizedamount as "UtilizedAmount", remark as "REMARK",
               headwiselimitconfigurationid as "HEADWISELIMITCONFIGURATIONID"
          from lms57_agencyrows(v_agencyname, v_accountnumber, v_headcomponent, v_userid, true);
end $$;

-- UpdUtilizedAmtForAgencyWiseDetails: what is used of one head-wise limit of the limit.
create or replace function updutilizedamtforagencywisedetails(v_limitid text, v_utilizedamount text,
    v_headwiselimitconfigurationid text) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
    n int;
begin
    update headwiselimitconfiguration set utilizedamount = v_utilizedamount::numeric, updateddate = localtimestamp
     where headwiselimitconfigurationid = nullif(btrim(v_headwiselimitconfigurationid), '')::int
       and limitconfigmasterid = nullif(btrim(v_limitid), '')::int and isdelete = 0;
    get diagnostics n = row_count;
    open c for select n as "Updated";
    return next c;
end $$;

-- ---------------------------------------------------------------------------------------------
-- DP limits: list, report, re-initiate, the pending ones and the bank's answer
-- ---------------------------------------------------------------------------------------------
create or replace function lms57_dprows()
returns table (id int, ulbid int, accountnumber text, unutilisedlimit numeric, createdon timestamp,
               reinitiatedon timestamp, firstname text, lastname text, status varchar, limitstatus varchar,
               requestbody text, errorbody text, responsebody text)
language sql stable as $$
    select d.id, d.ulbid, d.accountnumber, d.unutilisedlimit, d.createdon, d.reinitiatedon,
           coalesce(u.firstname, ''), coalesce(u.lastname, ''), d.status, d.limitstatus, d.requestbody, d.errorbody,
           d.responsebody
      from dplimitmaster d left join usermaster u on u.userid = coalesce(d.reinitiatedby, d.createdby)
$$;

-- GETDPLIMISTMASTER: the DP limits made on that day (none given: all).
create or replace function getdplimistmaster(p_createddate text, p_cursor inout refcursor)
language plpgsql as $$
declare v_day date := lms57_date(p_createddate);
begin
    open p_cursor for
        select id as "ID", ulbid as "ULBID", accountnumber as "AccountNumber", unutilisedlimit as "UNUTILISEDLIMIT",
               createdon as "CREATEDON", reinitiatedon as "REINITIATEDON", firstname as "FirstName", lastname as "LastName",
               status as "STATUS", limitstatus as "LIMITSTATUS", requestbody as "REQUESTBODY", errorbody as "ERRORBODY",
               responsebody as "RESPONSEBODY"
          from lms57_dprows()
         where v_day is null or createdon::date = v_day
         order by id desc;
end $$;

-- GETDPLIMITREPORTLIST: the DP limits made between the dates, a page (size empty: all), and the count.
create or replace function getdplimitreportlist(p_fromdate text, p_todate text, p_pagesize text, p_pageno int,
    p_cursor inout refcursor, p_cursor1 inout refcursor)
language plpgsql as $$
declare
    v_from date := lms57_date(p_fromdate);
    v_to date := lms57_date(p_todate);
    v_size int := coalesce(nullif(substring(p_pagesize from '^\s*(\d+)\s*$'), '')::int, 0);
begin
    open p_cursor for
        select id as "ID", ulbid as "ULBID", accountnumber as "AccountNumber", unutilisedlimit as "UNUTILISEDLIMIT",
               createdon as "CREATEDON", reinitiatedon as "REINITIATEDON", firstname as "FirstName", lastname as "LastName",
               status as "STATUS", limitstatus as "LIMITSTATUS", requestbody as "REQUESTBODY", errorbody as "ERRORBODY",
               responsebody as "RESPONSEBODY"
          from lms57_dprows()
         where (v_from is null or createdon::date >= v_from) and (v_to is null or createdon::date <= v_to)
         order by id desc
        offset case when v_size > 0 then greatest(coalesce(p_pageno, 1) - 1, 0) * v_size else 0 end
         limit case when v_size > 0 then v_size end;
    open p_cursor1 for
        select count(*) as "TotalRecords" from dplimitmaster
         where (v_from is null or createdon::date >= v_from) and (v_to is null or createdon::date <= v_to);
end $$;

-- SP_Update_DPLimitMaster: re-initiates a DP limit (it is pending again for the OD limit call).
create or replace function sp_update_dplimitmaster(p_id int, p_userid int) returns int
language plpgsql as $$
declare n int;
begin
    update dplimitmaster set status = 'Pending', limitstatus = null, reinitiatedby = p_userid, reinitiatedon = localtimestamp
     where id = p_id;
    get diagnostics n = row_count;
    return n;
end $$;

-- GetPendingDPData: the DP limits waiting for the OD limit call; a reference is given when missing.
create or replace function getpendingdpdata(p_cursor inout refcursor)
language plpgsql as $$
begin
    update dplimitmaster set refnum = 'DP' || lpad(id::text, 10, '0') where status = 'Pending' and refnum is null;
    open p_cursor for
        select accountnumber as "AccountNumber", unutilisedlimit as "UnutilisedLimit", refnum as "refnum", id as "id"
          from dplimitmaster where status = 'Pending' order by id;
end $$;

-- sp_updateDpLimitMaster: the answer of the OD limit call.
create or replace function sp_updatedplimitmaster(p_id text, p_ftretval text, p_ftreqval text, p_status text,
    p_refno text, p_limitstatus text) returns int
language plpgsql as $$
declare n int;
begin
    update dplimitmaster
       set responsebody = p_ftretval, requestbody = p_ftreqval, status = coalesce(p_status, status),
           refnum = coalesce(p_refno, refnum), limitstatus = p_limitstatus,
           errorbody = case when p_status = 'Success' then null else p_ftretval end
     where id = nullif(btrim(p_id), '')::int;
    get diagnostics n = row_count;
    return n;
end $$;
