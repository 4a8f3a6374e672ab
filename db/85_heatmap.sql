-- Dashboards (api/Heatmap, HeatmapOrclBAL): read-only views over the other areas' tables.
-- Conventions of this file:
--  * a period "type" (1 today, 2 the last 7 days, 3 the last month, 4 the last year, else all)
--    limits the rows to those made since lms_hm_since(type);
--  * a customer id > 0 limits to that customer's accounts, else the user's mapped accounts
--    (useraccountmapping), else every account;
--  * a status is counted as success, failure or pending through lms_hm_class;
--  * a transfer is queued from an account's plain number (sweeps) or its stored, encrypted one
--    (payments): both count as the account's.

create or replace function lms_hm_since(p_type text) returns timestamp
language sql immutable as $$
    select case upper(trim(coalesce(p_type, '')))
               when '1' then current_date::timestamp when 'D' then current_date::timestamp
               when 'DAILY' then current_date::timestamp when 'TODAY' then current_date::timestamp
               when '2' then current_date - 7 when 'W' then current_date - 7 when 'WEEKLY' then current_date - 7
               when '3' then current_date - interval '1 month' when 'M' then current_date - interval '1 month'
               when 'MONTHLY' then current_date - interval '1 month'
               when '4' then current_date - interval '1 year' when 'Y' then current_date - interval '1 year'
               when 'YEARLY' then current_date - interval '1 year'
               else '-infinity'::timestamp end
$$;

create or replace function lms_hm_class(p_status text) returns text
language sql immutable as $$
    select case when upper(trim(coalesce(p_status, ''))) in ('S', 'SUCCESS', 'SUCCESSFUL', 'APPROVED', 'ACCEPTED', 'ACCP',
                                                           'ACTIVE', 'COMPLETED', 'DONE', 'PROCESSED')
                     then 'S'
                when upper(trim(coalesce(p_status, ''))) in ('F', 'R', 'E', 'FAILED', 'FAILURE', 'REJECTED', 'RJCT',
                                                           'ERROR', 'INACTIVE')
                     then 'F'
                else 'P' end
$$;

-- The accounts a dashboard shows, with what the dashboards group them by.
create or replace function lms_hm_accounts(p_userid bigint, p_customerid bigint)
returns table (accountid int, customerid int, accountno text, accountname text, accountenc text, districtname text,
               statename text, ulbid int, ulbname text, currentbalance numeric, acclimit numeric)
language sql stable as $$
    select a.accountid, a.customerid, lms_acl_plain(a.accountnumber), lms_acl_plain(a.accountname), a.accountnumber,
           coalesce(nullif(a.districtname, ''), d.districtname, 'Unknown'),
           coalesce(s.statename, s2.statename, 'Unknown'),
           a.ulbid, u.ulbname, a.currentbalance,
           coalesce((select sum(l.amount) from limitconfigmaster l where l.accountnumber = a.accountnumber), 0)
      from accountmaster a
      left join ulbmaster u on u.id = a.ulbid
      left join lgddistrictcode d on d.districtlgdcodeid = u.districtid
      left join lgdstatecode s on s.statelgdcodeid = u.stateid
      left join lgdstatecode s2 on s2.statelgdcode::text = a.prvccd
     where (coalesce(p_customerid, 0) > 0 and a.customerid = p_customerid)
        or (coalesce(p_customerid, 0) <= 0
            and (not exists (select 1 from useraccountmapping m where m.userid = p_userid and m.accountid > 0)
                 or a.accountid in (select m.accountid from useraccountmapping m where m.userid = p_userid)))
$$;

-- The transfers made from those accounts.
create or replace function lms_hm_txns(p_userid bigint, p_customerid bigint, p_type text)
returns table (transactionqueueid bigint, accountid int, customerid int, accountno text, accountname text, districtname text,
               statename text, ulbname text, txnamount numeric, cls text, createddate timestamp)
language sql stable as $$
    select q.transactionqueueid, a.accountid, a.customerid, a.accountno, a.accountname, a.districtname, a.statename,
           a.ulbname, coalesce(q.txnamount, 0), lms_hm_class(q.status), q.createddate
      from lms_hm_accounts(p_userid, p_customerid) a
      join transactionqueue q on q.debitacctno in (a.accountno, a.accountenc)
     where q.createddate >= lms_hm_since(p_type)
$$;

-- ULB fund allocation of one financial year, for the ULBs the user sees.
create or replace function lms_hm_ulbfunds(p_userid bigint, p_financialyear text, p_ulbname text)
returns table (ulbid int, ulbname text, amount numeric, projectamount numeric, projectoutstanding numeric,
               anoeamount numeric, anoeoutstanding numeric, iecamount numeric, iecoutstanding numeric)
language sql stable as $$
    select u.id, u.ulbname::text, coalesce(sum(f.amount), 0), coalesce(sum(f.projectamount), 0),
           coalesce(sum(f.projectoutstanding), 0), coalesce(sum(f.anoeamount), 0), coalesce(sum(f.anoeoutstanding), 0),
           coalesce(sum(f.iecamount), 0), coalesce(sum(f.iecoutstanding), 0)
      from ulbmaster u
      join ulbfundallocation f on f.ulbid = u.id and (nullif(p_financialyear, '') is null or f.financialyear = p_financialyear)
     where u.isdelete = 0
       and (nullif(p_ulbname, '') is null or upper(u.ulbname) = upper(p_ulbname))
       and (coalesce((select um.ulbid from usermaster um where um.userid = p_userid), 0) = 0
            or u.id = (select um.ulbid from usermaster um where um.userid = p_userid))
     group by u.id, u.ulbname
$$;

-- Work orders of the ULBs the user sees (with their scheme, sub-scheme and ward).
create or replace function lms_hm_workorders(p_userid bigint, p_financialyear text, p_projectname text, p_ulbname text)
returns table (workorderid int, workordernumber text, amount numeric, releasedamount numeric, createddate timestamp,
               schemename text, subschemename text, ulbid int, ulbname text, wardnumber text, wardname text)
language sql stable as $$
    select w.workorderid, w.workordernumber::text, w.amount, w.releasedamount, w.createddate,
           coalesce(s.schemename, '')::text, coalesce(c.headcomponent, '')::text, u.id, u.ulbname::text,
           coalesce(wd.wardnumber, '')::text, coalesce(wd.wardname, '')::text
      from workordermaster w
      join ulbmaster u on u.id = w.ulbid
      left join schemeheadmaster s on s.schemeheadid = w.schemeid
      left join limitheadcomponent c on c.limitheadcomponentid = w.subschemeid
      left join wardmaster wd on wd.wardid = w.wardid
     where w.isdelete = 0
       and (nullif(p_ulbname, '') is null or upper(u.ulbname) = upper(p_ulbname))
       and (nullif(p_projectname, '') is null or upper(s.schemename) = upper(p_projectname))
       and (nullif(p_financialyear, '') is null
            or w.createddate >= make_date(lms_int(left(p_financialyear, 4)), 4, 1)
               and w.createddate < make_date(lms_int(left(p_financialyear, 4)) + 1, 4, 1))
       and (coalesce((select um.ulbid from usermaster um where um.userid = p_userid), 0) = 0
            or u.id = (select um.ulbid from usermaster um where um.userid = p_userid))
$$;

-- ---------------------------------------------------------------------------------------------
-- Districts, states, payments, sweeps, schemes
-- ---------------------------------------------------------------------------------------------
create or replace function getdistrictwisedetails(v_customerid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select v_customerid as customerid, districtname as "districtName", round(sum(txnamount) / 100000, 2) as transacamountinlac
          from lms_hm_txns(0, v_customerid, null) where cls = 'S' group by districtname order by 2;
end $$;

create or replace function getdistricttransamt(v_type int, v_customerid bigint, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select v_customerid as customerid, districtname as "districtName", round(sum(txnamount) / 100000, 2) as transacamountinlac
          from lms_hm_txns(0, v_customerid, v_type::text) where cls = 'S' group by districtname order by 2;
end $$;

create or replace function getsweepdetails(v_type int, v_customerid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select l.customerid, t.createddate::date as createddate, round(sum(coalesce(t.balancetransfer, 0)) / 100000, 2) as sweepamountinlac
          from sweeptracking t join accountlinkmaster l on l.aclinkid = t.aclinkid
         where l.customerid = v_customerid and t.createddate >= lms_hm_since(v_type::text)
         group by l.customerid, t.createddate::date order by 2;
end $$;

create or replace function getpaymentdetails(v_type int, v_customerid bigint, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select t.customerid, c.customername, t.createddate::date as createddate, round(sum(t.txnamount) / 100000, 2) as amountinlac
          from lms_hm_txns(0, v_customerid, v_type::text) t join customermaster c on c.custpkid = t.customerid
         where t.cls = 'S' group by t.customerid, c.customername, t.createddate::date order by 3;
end $$;

create or replace function getschemewiseaccountdetails(v_schemeid int, v_customerid bigint, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select s.smschemeid as schemeid, s.smcustomerid as customerid, s.smschemename as schemename,
               lms_acl_plain(f.accountname) as fromaccountname, coalesce(lms_acl_plain(t.accountname), '') as toaccountname,
               coalesce(t.currentbalance, f.currentbalance) as accountbalance,
               coalesce(r.scbudgetedamount, s.smutilizedamount) as spentamount
          from schememaster s
          join accountmaster f on f.accountid = s.accountid
          left join schemeaccountlinkrelation r on r.parentid = s.accountid
          left join accountmaster t on t.accountid = r.accountid
         where s.smschemeid = v_schemeid and s.smcustomerid = v_customerid and s.isdelete = 0;
end $$;

create or replace function getschemedetails(v_customerid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select count(*) as totalschemes, round(coalesce(sum(smbudgetamount), 0) / 100000, 2) as totalbudgetamountinlac,
               round(coalesce(sum(smutilizedamount), 0) / 100000, 2) as totalutilizedamountinlac,
               round(coalesce(sum(smbudgetamount - smutilizedamount), 0) / 100000, 2) as totalunutilizedamountinlac
          from schememaster where smcustomerid = v_customerid and isdelete = 0;
end $$;

create or replace function getcustomerwiseschemedetails(v_customerid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select c.custpkid as customerid, c.customername, s.smschemeid as schemeid, s.smschemename as schemename,
               s.smbudgetamount as budgetamount, s.smutilizedamount as utilizedamount,
               s.smbudgetamount - s.smutilizedamount as unutilizedamount
          from schememaster s join customermaster c on c.custpkid = s.smcustomerid
         where (coalesce(v_customerid, 0) <= 0 or s.smcustomerid = v_customerid) and s.isdelete = 0
         order by s.smschemeid;
end $$;

create or replace function getmivivoschemedetails(v_type int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select smschemename as schemename, smcreateddate as createddate, round(smbudgetamount / 100000, 2) as budgetinlac,
               round(smutilizedamount / 100000, 2) as utilizedinlac, round((smbudgetamount - smutilizedamount) / 100000, 2) as unutilizedinlac
          from schememaster where isdelete = 0 and smcreateddate >= lms_hm_since(v_type::text) order by smschemeid;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Status tiles (total, success, failure, pending)
-- ---------------------------------------------------------------------------------------------
create or replace function gettotaltransactioncount(v_type text, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select count(*) as tcount, count(*) filter (where lms_hm_class(status) = 'S') as scount,
               count(*) filter (where lms_hm_class(status) = 'F') as fcount, count(*) filter (where lms_hm_class(status) = 'P') as pcount
          from transactionqueue where createddate >= lms_hm_since(v_type);
end $$;

create or replace function gettransactionstatus(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select count(*) as tcount, count(*) filter (where lms_hm_class(status) = 'S') as scount,
               count(*) filter (where lms_hm_class(status) = 'F') as fcount, count(*) filter (where lms_hm_class(status) = 'P') as pcount
          from transactionqueue;
end $$;

create or replace function gettotalfilecount(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select count(*) as tcount, count(*) filter (where lms_hm_class(status) = 'S') as scount,
               count(*) filter (where lms_hm_class(status) = 'F') as fcount, count(*) filter (where lms_hm_class(status) = 'P') as pcount
          from sftpfileregister;
end $$;

create or replace function getbeneficiarystatus(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select count(*) as tcount, count(*) filter (where lms_hm_class(status) = 'S') as scount,
               count(*) filter (where lms_hm_class(status) = 'F') as fcount, count(*) filter (where lms_hm_class(status) = 'P') as pcount
          from beneficiary where isdelete = 0;
end $$;

create or replace function getvendorstatus(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select count(*) as tcount, count(*) filter (where lms_hm_class(status) = 'S') as scount,
               count(*) filter (where lms_hm_class(status) = 'F') as fcount, count(*) filter (where lms_hm_class(status) = 'P') as pcount
          from vendor where isdelete = 0;
end $$;

create or replace function getdscstatus(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        -- the checker's decision (udpapproverejectdsc): reviewstatus 2 approved, 3 rejected, else pending
        select count(*) as tcount, count(*) filter (where reviewstatus = 2) as scount,
               count(*) filter (where reviewstatus = 3) as fcount,
               count(*) filter (where reviewstatus not in (2, 3)) as pcount
          from dscsignatories where isdelete = 0;
end $$;

create or replace function getlimitstatus(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select count(*) as tcount, count(*) filter (where lms_hm_class(status) = 'S') as scount,
               count(*) filter (where lms_hm_class(status) = 'F') as fcount, count(*) filter (where lms_hm_class(status) = 'P') as pcount
          from dplimitmaster;
end $$;

create or replace function getrecordstatus(v_type int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select r.recordtype as "Recordtype", count(x.cls) as tcount, count(*) filter (where x.cls = 'S') as scount,
               count(*) filter (where x.cls = 'F') as fcount, count(*) filter (where x.cls = 'P') as pcount
          from (values (1, 'Beneficiary'), (2, 'Vendor'), (3, 'Transaction'), (4, 'File')) r(n, recordtype)
          left join (select 1 as n, lms_hm_class(status) as cls, createddate from beneficiary where isdelete = 0
                     union all select 2, lms_hm_class(status), createddate from vendor where isdelete = 0
                     union all select 3, lms_hm_class(status), createddate from transactionqueue
                     union all select 4, lms_hm_class(status), createddate from sftpfileregister) x
                 on x.n = r.n and x.createddate >= lms_hm_since(v_type::text)
         group by r.n, r.recordtype order by r.n;
end $$;

create or replace function getfiledetails(v_type int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select fileid, filename, filetype, status as filestatus, createddate
          from sftpfileregister where createddate >= lms_hm_since(v_type::text) order by fileid desc;
end $$;

create or replace function getfilesbystatus(v_type int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select filetype, count(*) filter (where lms_hm_class(status) = 'S') as scount,
               count(*) filter (where lms_hm_class(status) = 'F') as fcount, count(*) filter (where lms_hm_class(status) = 'P') as pcount
          from sftpfileregister where createddate >= lms_hm_since(v_type::text) group by filetype order by filetype;
end $$;

create or replace function gettransactionstatuscount(v_userid int, v_type text, v_customerid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select count(*) as tcount, count(*) filter (where cls = 'S') as scount, count(*) filter (where cls = 'F') as fcount,
               count(*) filter (where cls = 'P') as pcount
          from lms_hm_txns(v_userid, v_customerid, v_type);
end $$;

create or replace function gettribaltransactionstatuscount(v_userid int, v_type text, v_customerid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select count(*) as tcount, count(*) filter (where cls = 'S') as scount, count(*) filter (where cls = 'F') as fcount,
               count(*) filter (where cls = 'P') as pcount
          from lms_hm_txns(v_userid, v_customerid, v_type);
end $$;

create or replace function getdashboardtransactionstatus(v_userid bigint, v_ulbname text, v_financialyear text, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select case s.cls when 'S' then 'Success' when 'F' then 'Failed' else 'Pending' end as "TransactionStatus",
               count(t.cls) as "TransactionCount"
          from (values ('S', 1), ('F', 2), ('P', 3)) s(cls, n)
          left join lms_hm_txns(v_userid, 0, null) t
                 on t.cls = s.cls
                and (nullif(v_ulbname, '') is null or upper(t.ulbname) = upper(v_ulbname))
                and (nullif(v_financialyear, '') is null
                     or t.createddate >= make_date(lms_int(left(v_financialyear, 4)), 4, 1)
                        and t.createddate < make_date(lms_int(left(v_financialyear, 4)) + 1, 4, 1))
         group by s.cls, s.n order by s.n;
end $$;

-- ---------------------------------------------------------------------------------------------
-- District and state maps
-- ---------------------------------------------------------------------------------------------
create or replace function getdistrictwiseutilization(v_type text, v_userid bigint, v_customerid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select districtname as "districtName", sum(txnamount) as transactamount
          from lms_hm_txns(v_userid, v_customerid, v_type) where cls = 'S' group by districtname order by 1;
end $$;

create or replace function getdistrictwiselimit(v_userid bigint, v_customerid bigint, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select districtname as "districtName", sum(acclimit) as transactamount
          from lms_hm_accounts(v_userid, v_customerid) group by districtname order by 1;
end $$;

create or replace function getdistrictwisebalance(v_userid bigint, v_customerid bigint, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select districtname as "districtName", sum(currentbalance) as transactamount
          from lms_hm_accounts(v_userid, v_customerid) group by districtname order by 1;
end $$;

create or replace function getdistrictwisetransactioncount(v_statustype int, v_type text, v_userid bigint, v_customerid bigint,
                                                           v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select districtname as "districtName", count(*) as count
          from lms_hm_txns(v_userid, v_customerid, v_type)
         where coalesce(v_statustype, 0) = 0 or cls = case v_statustype when 1 then 'S' when 2 then 'F' else 'P' end
         group by districtname order by 1;
end $$;

create or replace function gettransactionstatuscountdashboard(v_type text, v_userid bigint, v_customerid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select districtname as "districtName", count(*) filter (where cls = 'S') as scount,
               count(*) filter (where cls = 'F') as fcount, count(*) filter (where cls = 'P') as pcount
          from lms_hm_txns(v_userid, v_customerid, v_type) group by districtname order by 1;
end $$;

create or replace function getdistrictwisedetailsdashboard(v_userid bigint, v_customerid bigint, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select a.districtname as "districtName", sum(a.acclimit) as limit, sum(a.currentbalance) as balance,
               coalesce(sum((select sum(t.txnamount) from lms_hm_txns(v_userid, v_customerid, null) t
                             where t.accountid = a.accountid and t.cls = 'S')), 0) as utilization
          from lms_hm_accounts(v_userid, v_customerid) a group by a.districtname order by 1;
end $$;

create or replace function getstatewiseutilization(v_userid bigint, v_customerid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select statename as "STATENAME", sum(txnamount) as transactamount
          from lms_hm_txns(v_userid, v_customerid, null) where cls = 'S' group by statename order by 1;
end $$;

create or replace function getstatewiselimit(v_userid bigint, v_customerid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select statename as "STATENAME", sum(acclimit) as "LIMIT" from lms_hm_accounts(v_userid, v_customerid) group by statename order by 1;
end $$;

create or replace function getstatewisebalance(v_userid bigint, v_customerid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select statename as "STATENAME", sum(currentbalance) as balance from lms_hm_accounts(v_userid, v_customerid) group by statename order by 1;
end $$;

create or replace function getstatewisetrancount(p_statustype int, p_type text, p_userid bigint, p_custid bigint, p_cursor inout refcursor) language plpgsql as $$
begin
    open p_cursor for
        select statename as "StateName", count(*) as count
          from lms_hm_txns(p_userid, p_custid, p_type)
         where coalesce(p_statustype, 0) = 0 or cls = case p_statustype when 1 then 'S' when 2 then 'F' else 'P' end
         group by statename order by 1;
end $$;

create or replace function getstackedtrancount(p_type text, p_userid bigint, p_custid int, p_cursor inout refcursor) language plpgsql as $$
begin
    open p_cursor for
        select statename as "STATENAME", count(*) filter (where cls = 'S') as scount,
               count(*) filter (where cls = 'F') as fcount, count(*) filter (where cls = 'P') as pcount
          from lms_hm_txns(p_userid, p_custid, p_type) group by statename order by 1;
end $$;

create or replace function getstatewisedetails(p_userid bigint, p_custid bigint, p_cursor inout refcursor) language plpgsql as $$
begin
    open p_cursor for
        select a.statename as "StateName", sum(a.currentbalance) as balance, sum(a.acclimit) as limit,
               coalesce(sum((select sum(t.txnamount) from lms_hm_txns(p_userid, p_custid, null) t
                             where t.accountid = a.accountid and t.cls = 'S')), 0) as utilization
          from lms_hm_accounts(p_userid, p_custid) a group by a.statename order by 1;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Accounts: lists, utilisation, hierarchy, transactions
-- ---------------------------------------------------------------------------------------------
create or replace function lms_hm_utilized(p_accountno text) returns numeric
language sql stable as $$
    select coalesce(sum(txnamount), 0) from transactionqueue where debitacctno in (p_accountno, lms_encrypt(p_accountno)) and lms_hm_class(status) = 'S'
$$;

create or replace function gettotalschemeutilizedashboard(v_userid int, v_customerid int, v_cursor inout refcursor) language plpgsql as $$
begin
    -- -1 as the limit: no limit is configured, and the caller asks the bank for the balance.
    open v_cursor for
        select case when sum(acclimit) > 0 then sum(acclimit) else -1 end as totallimit,
               coalesce(sum(lms_hm_utilized(accountno)), 0) as utilization, min(accountno) as accountnumber
          from lms_hm_accounts(v_userid, v_customerid) having count(*) > 0;
end $$;

create or replace function getacwiseutilizedashboard(v_customerid int, v_accountnumber text, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select case when acclimit > 0 then acclimit else -1 end as totallimit, lms_hm_utilized(accountno) as utilization,
               accountno as accountnumber
          from lms_hm_accounts(0, v_customerid) where accountno = v_accountnumber;
end $$;

create or replace function getaccountnumberlistdashboard(v_userid bigint, v_customerid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select a.accountname as "ACCOUNTNAME", a.accountno as accountnumber,
               case when exists (select 1 from usermaster u where u.userid = v_userid and u.associatedaccountnumber = a.accountno)
                    then 1 else 0 end as "isAssociated"
          from lms_hm_accounts(v_userid, v_customerid) a order by a.accountid;
end $$;

create or replace function gettribalaccountnumberlistdashboard(v_userid bigint, v_customerid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select accountname as "ACCOUNTNAME", accountno as accountnumber from lms_hm_accounts(v_userid, v_customerid) order by accountid;
end $$;

create or replace function getaccountwisedetailsdashboard(v_userid bigint, v_customerid bigint, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select accountname, accountno as accountnumber, acclimit as limit, lms_hm_utilized(accountno) as utilizedamount,
               currentbalance as balanceamount
          from lms_hm_accounts(v_userid, v_customerid) order by accountid;
end $$;

create or replace function gettribalaccountwisebalance(v_userid bigint, v_customerid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select accountname, accountno as accountnumber, currentbalance as balance from lms_hm_accounts(v_userid, v_customerid) order by accountid;
end $$;

create or replace function getacwiseutilizebyduration(v_type text, v_customerid int, v_userid bigint, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select a.accountname, a.accountno as accountnumber,
               coalesce((select sum(t.txnamount) from transactionqueue t where t.debitacctno in (a.accountno, a.accountenc)
                          and lms_hm_class(t.status) = 'S' and t.createddate >= lms_hm_since(v_type)), 0) as utilization
          from lms_hm_accounts(v_userid, v_customerid) a order by a.accountid;
end $$;

create or replace function getheadcomplistfordashboard(p_schemeheadid int, p_customerid text, p_cursor inout refcursor) language plpgsql as $$
begin
    open p_cursor for
        select distinct c.headcomponent as "HEADCOMPONENT", c.limitheadcomponentid as "LIMITHEADCOMPONENTID"
          from limitheadcomponent c
         where c.isdelete = 0 and (coalesce(p_schemeheadid, 0) = 0 or c.schemeid = p_schemeheadid)
           and (lms_int(p_customerid) is null
                or exists (select 1 from headwiselimitconfiguration h join limitconfigmaster l on l.limitconfigmasterid = h.limitconfigmasterid
                            where h.limitheadcomponentid = c.limitheadcomponentid and l.customerid = lms_int(p_customerid)))
         order by 2;
end $$;

create or replace function getheadwiseacutilizedashboard(v_customerid int, v_accountnumber text, v_headcomponent text, v_cursor inout refcursor) language plpgsql as $$
begin
    -- The head component comes as its name or as its id (the list above hands out the id).
    open v_cursor for
        select h.headcomponent as "HEADCOMPONENT", sum(h.headwiselimitamount) as "COMPONENTAMOUNT",
               sum(h.utilizedamount) as "UtilizedAmount", lms_acl_plain(min(a.accountname)) as accountname,
               lms_acl_plain(l.accountnumber) as accountnumber
          from headwiselimitconfiguration h
          join limitconfigmaster l on l.limitconfigmasterid = h.limitconfigmasterid
          left join accountmaster a on a.accountnumber = l.accountnumber
         where l.customerid = v_customerid and h.isdelete = 0
           and (nullif(v_accountnumber, '') is null or l.accountnumber = lms_encrypt(v_accountnumber))
           and (nullif(v_headcomponent, '') is null or h.headcomponent = v_headcomponent
                or h.limitheadcomponentid = lms_int(v_headcomponent))
         group by h.headcomponent, l.accountnumber order by 1;
end $$;

create or replace function getorgchartdetails(v_userid int, v_customerid_or_year text, v_cursor inout refcursor) language plpgsql as $$
begin
    -- Called with a customer id (the org chart) and with a financial year (the account hierarchy).
    open v_cursor for
        select r.accountid, r.parentid, a.accountno as childacno, a.accountname as childacname,
               a.acclimit as childlimit, a.currentbalance, lms_hm_utilized(a.accountno) as spentamount,
               a.currentbalance as balanceamount,
               a.accountname_enc as "ACCOUNTNAME", a.accountenc as "ACCOUNTNUMBER", a.acclimit as "ALLOCATIONLIMIT",
               lms_hm_utilized(a.accountno) as "UTILIZEDLIMIT",
               coalesce((select sum(q.txnamount) from transactionqueue q where q.debitacctno in (a.accountno, a.accountenc)
                          and lms_hm_class(q.status) = 'P'), 0) as "OUTSTANDINGAMT",
               a.acclimit - lms_hm_utilized(a.accountno) as "BALANCELIMIT"
          from (select distinct on (x.accountid) x.accountid, x.parentid
                  from accountlinkrelation x join accountlinkmaster m on m.aclinkid = x.aclinkid
                 where m.isdelete = 0
                   and (lms_int(v_customerid_or_year) is null or m.customerid = lms_int(v_customerid_or_year))
                 order by x.accountid, x.id desc) r
          join (select h.*, am.accountname as accountname_enc from lms_hm_accounts(v_userid, lms_int(v_customerid_or_year)) h
                  join accountmaster am on am.accountid = h.accountid) a on a.accountid = r.accountid
         order by r.parentid, r.accountid;
end $$;

create or replace function getsnadetails(v_type int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select r.accountid, r.parentid, lms_acl_plain(a.accountnumber) as childacno, lms_acl_plain(a.accountname) as childacname,
               coalesce((select sum(l.amount) from limitconfigmaster l where l.accountnumber = a.accountnumber), 0) as childlimit,
               a.currentbalance,
               coalesce((select sum(q.txnamount) from transactionqueue q where q.creditacctno in (lms_acl_plain(a.accountnumber), a.accountnumber)
                          and lms_hm_class(q.status) = 'S' and q.createddate >= lms_hm_since(v_type::text)), 0) as creditamt,
               coalesce((select sum(q.txnamount) from transactionqueue q where q.debitacctno in (lms_acl_plain(a.accountnumber), a.accountnumber)
                          and lms_hm_class(q.status) = 'S' and q.createddate >= lms_hm_since(v_type::text)), 0) as debitamt
          from (select distinct on (x.accountid) x.accountid, x.parentid
                  from accountlinkrelation x join accountlinkmaster m on m.aclinkid = x.aclinkid
                 where m.isdelete = 0 order by x.accountid, x.id desc) r
          join accountmaster a on a.accountid = r.accountid
         where a.sna = '1' or a.pfmsaccounttype = 'SNA'
            or exists (select 1 from accountmaster p where p.accountid = r.parentid and (p.sna = '1' or p.pfmsaccounttype = 'SNA'))
         order by r.parentid, r.accountid;
end $$;

create or replace function getassociatedacnofordashboard(v_userid bigint, v_customerid bigint, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select associatedaccountnumber from usermaster where userid = v_userid;
end $$;

drop function if exists gettransactiondetailsdashboard(bigint, bigint);
create or replace function gettransactiondetailsdashboard(v_userid bigint, v_customerid bigint, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select t.accountno as debitacctno, q.creditacctno, q.refno, q.txnamount, q.debitifsc, q.creditifsc, q.debitaccname, q.creditaccname,
               case t.cls when 'S' then 'Success' when 'F' then 'Failed' else 'Pending' end as "Status", q.createddate
          from lms_hm_txns(v_userid, v_customerid, null) t join transactionqueue q on q.transactionqueueid = t.transactionqueueid
         order by q.createddate desc, q.transactionqueueid desc limit 10;
end $$;

create or replace function gettribaltoptransaction(v_userid bigint, v_customerid bigint, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select t.accountno as debitacctno, q.refno, q.txnamount, q.debitifsc, q.debitaccname, coalesce(q.transactionmode, '') as trantype,
               case t.cls when 'S' then 'Success' when 'F' then 'Failed' else 'Pending' end as "Status", q.createddate
          from lms_hm_txns(v_userid, v_customerid, null) t join transactionqueue q on q.transactionqueueid = t.transactionqueueid
         order by q.txnamount desc, q.transactionqueueid desc limit 10;
end $$;

create or replace function getmonthlytribalaccountwisetransaction(v_type text, v_userid bigint, v_customerid int, v_accountnumber text,
                                                                  v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select sum(txnamount) as amount, extract(month from createddate)::int as month, extract(year from createddate)::int as year
          from lms_hm_txns(v_userid, v_customerid, v_type)
         where cls = 'S' and (coalesce(v_accountnumber, 'ALL') = 'ALL' or accountno = v_accountnumber)
         group by 2, 3 order by 3, 2;
end $$;

create or replace function getdailytribalaccountwisetransaction(v_type text, v_userid bigint, v_customerid int, v_accountnumber text,
                                                                v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select sum(txnamount) as amount, createddate::date as "dateOrrMonth"
          from lms_hm_txns(v_userid, v_customerid, v_type)
         where cls = 'S' and (coalesce(v_accountnumber, 'ALL') = 'ALL' or accountno = v_accountnumber)
         group by createddate::date order by createddate::date;
end $$;

create or replace function getvendorprogress(v_type int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select lms_acl_plain(a.accountnumber) as accountnumber, a.currentbalance as balance,
               coalesce(sum(q.txnamount) filter (where exists (select 1 from beneficiary b where b.bban = q.creditacctno)), 0) as bspent,
               coalesce(sum(q.txnamount) filter (where exists (select 1 from vendoraccounts v where v.bban = q.creditacctno)), 0) as vspent
          from accountmaster a
          join transactionqueue q on q.debitacctno in (lms_acl_plain(a.accountnumber), a.accountnumber)
                                 and lms_hm_class(q.status) = 'S' and q.createddate >= lms_hm_since(v_type::text)
         group by a.accountid, a.accountnumber, a.currentbalance order by a.accountid;
end $$;

-- ---------------------------------------------------------------------------------------------
-- ULB dashboards (fund allocation, heads, work orders, wards)
-- ---------------------------------------------------------------------------------------------
create or replace function getuddstatus(v_userid int, v_cursor inout refcursor) language plpgsql as $$
begin
    -- 1: a department user (no ULB of his own) who sees every ULB.
    open v_cursor for
        select case when coalesce(u.ulbid, 0) = 0 then 1 else 0 end as "UddStatus", m.id as "ULBId", m.ulbname as "ULBName",
               c.id as "ULBChildId", c.name as "ULBChildName", c.type as "Type"
          from usermaster u
          left join ulbmaster m on m.id = u.ulbid
          left join lateral (select * from ulbchild x where x.ulbid = m.id and x.isdelete = 0 order by x.id limit 1) c on true
         where u.userid = v_userid;
end $$;

create or replace function getfundutilizationstatus(v_userid bigint, v_financialyear text, v_projectname text, v_ulbname text,
                                                    v_cursor1 inout refcursor, v_cursor2 inout refcursor, v_cursor3 inout refcursor,
                                                    v_cursor4 inout refcursor, v_cursor5 inout refcursor, v_cursor6 inout refcursor)
language plpgsql as $$
begin
    -- 1-3: project allocated, utilised, balance; 4-6: the same for administrative expenses (A&OE).
    open v_cursor1 for select 'Allocated' as "Allocated", sum(projectamount) as "ALLOCATIONLIMIT"
                         from lms_hm_ulbfunds(v_userid, v_financialyear, v_ulbname);
    open v_cursor2 for select 'Utilized' as "Utilized", sum(projectamount - projectoutstanding) as "ALLOCATIONLIMIT"
                         from lms_hm_ulbfunds(v_userid, v_financialyear, v_ulbname);
    open v_cursor3 for select 'Balance' as "Balance", sum(projectoutstanding) as "ALLOCATIONLIMIT"
                         from lms_hm_ulbfunds(v_userid, v_financialyear, v_ulbname);
    open v_cursor4 for select sum(anoeamount) as "ALLOCATIONLIMIT" from lms_hm_ulbfunds(v_userid, v_financialyear, v_ulbname);
    open v_cursor5 for select sum(anoeamount - anoeoutstanding) as "ALLOCATIONLIMIT" from lms_hm_ulbfunds(v_userid, v_financialyear, v_ulbname);
    open v_cursor6 for select sum(anoeoutstanding) as "ALLOCATIONLIMIT" from lms_hm_ulbfunds(v_userid, v_financialyear, v_ulbname);
end $$;

create or replace function getulbstatus(v_userid bigint, v_financialyear text, v_projectname text, v_ulbname text,
                                        v_cursor inout refcursor, v_cursor1 inout refcursor, v_cursor2 inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select ulbname as "ULBNAME", projectamount - projectoutstanding as "UtilizedLimit", projectoutstanding as "OUTSTANDINGAMT",
               projectamount as "ALLOCATIONLIMIT", projectoutstanding as "UnutilizedLimt"
          from lms_hm_ulbfunds(v_userid, v_financialyear, v_ulbname) order by ulbname;
    open v_cursor1 for
        select ulbname as "ULBNAME", anoeamount - anoeoutstanding as "AOEUtilizedLimit", anoeoutstanding as "AEOOUTSTANDINGAMT",
               anoeamount as "AOEALLOCATIONLIMIT", anoeoutstanding as "AOEUnutilizedLimit"
          from lms_hm_ulbfunds(v_userid, v_financialyear, v_ulbname) order by ulbname;
    open v_cursor2 for
        select ulbname as "ULBNAME", iecamount - iecoutstanding as "ICEUtilizedLimit", iecoutstanding as "IECOUTSTANDINGAMT",
               iecamount as "ICEALLOCATIONLIMIT", iecoutstanding as "IECUnutilizedLimit"
          from lms_hm_ulbfunds(v_userid, v_financialyear, v_ulbname) order by ulbname;
end $$;

create or replace function getheadwiseutilization(v_userid bigint, v_financialyear text, v_projectname text, v_ulbname text,
                                                  v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select s.schemename as "SCHEMENAME", s.schemelimit as "AllocatedLimit", coalesce(sum(w.releasedamount), 0) as "UtilizedLimit",
               s.schemelimit - coalesce(sum(w.releasedamount), 0) as "BalanceLimit"
          from schemeheadmaster s
          left join lms_hm_workorders(v_userid, v_financialyear, null, v_ulbname) w on w.schemename = s.schemename
         where s.isdelete = 0 and (nullif(v_projectname, '') is null or upper(s.schemename) = upper(v_projectname))
         group by s.schemeheadid, s.schemename, s.schemelimit order by s.schemename;
end $$;

create or replace function getsubheadwiseutilization(v_userid bigint, v_financialyear text, v_projectname text, v_ulbname text,
                                                     v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select schemename as "SCHEMENAME", subschemename as "SUBSCHEMENAME", ulbname as "ULBNAME", sum(releasedamount) as "UtilizedLimit"
          from lms_hm_workorders(v_userid, v_financialyear, v_projectname, v_ulbname)
         group by schemename, subschemename, ulbname order by 1, 2, 3;
end $$;

create or replace function getworkorderutilizationstatus(v_userid bigint, v_financialyear text, v_projectname text, v_ulbname text,
                                                         v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select ulbname as "ULBNAME", workordernumber, releasedamount as "UtilizedLimit", amount as "ALLOCATIONLIMIT"
          from lms_hm_workorders(v_userid, v_financialyear, v_projectname, v_ulbname) order by ulbname, workorderid;
end $$;

create or replace function getulbwardwiseutilization(v_userid bigint, v_financialyear text, v_projectname text, v_ulbname text,
                                                     v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select ulbname as "ULBNAME", wardname as "WARDNAME", sum(releasedamount) as "UtilizedLimit", sum(amount) as "ALLOCATIONLIMIT"
          from lms_hm_workorders(v_userid, v_financialyear, v_projectname, v_ulbname)
         where wardname <> '' group by ulbname, wardname order by 1, 2;
end $$;

-- The payments (paymentstracking) of the ULBs the user sees, with their payee, scheme, work order and ward.
create or replace function lms_hm_payments(p_userid bigint)
returns table (paymentstrackingid int, createddate timestamp, amount numeric, posted text, payeename text, payeetype text,
               workorderid int, schemename text, ulbname text, wardnumber text)
language sql stable as $$
    select p.paymentstrackingid, p.createddate, p.amount, lms_hm_class(p.postingstatus), lms_acl_plain(pm.payeename),
           upper(coalesce(pm.payeetype, '')), p.workorderid, coalesce(s.schemename, '')::text, coalesce(u.ulbname, '')::text,
           coalesce(wd.wardnumber, wo.wardnumber, '')::text
      from paymentstracking p
      left join payeemaster pm on pm.payeeid = p.payeeid
      left join schemeheadmaster s on s.schemeheadid = p.schemeid
      left join ulbmaster u on u.id = p.ulbid
      left join workordermaster w on w.workorderid = p.workorderid
      left join wardmaster wo on wo.wardid = w.wardid
      left join wardmaster wd on wd.wardid = lms_int(pm.wardid)
     where coalesce((select um.ulbid from usermaster um where um.userid = p_userid), 0) = 0
        or p.ulbid = (select um.ulbid from usermaster um where um.userid = p_userid)
$$;

-- The payments made against the work orders, with the bank's outcome left aside.
create or replace function gettransactionstatus(v_userid bigint, v_financialyear text, v_projectname text, v_ulbname text,
                                                v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select p.createddate as "CREATEDDATE", w.workordernumber as "WORKORDERNUMBER", w.schemename as "SCHEMENAME",
               w.ulbname as "ULBName", p.amount as "AMOUNT", w.wardnumber as "WARDNUMBER"
          from lms_hm_workorders(v_userid, v_financialyear, v_projectname, v_ulbname) w
          join paymentstracking p on p.workorderid = w.workorderid
         order by p.createddate desc, p.paymentstrackingid desc;
end $$;

-- What the bank has paid out to the vendors / the beneficiaries (payees of that type).
create or replace function getvendorwiseutilization(v_userid bigint, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select payeename as "PAYEENAME", to_char(createddate, 'DD-MM-YYYY') as "DATE1", amount as "AMOUNT",
               schemename as "SCHEMENAME", ulbname as "ULBName", wardnumber as "WARDNUMBER"
          from lms_hm_payments(v_userid) where payeetype = 'VENDOR' and posted = 'S'
         order by createddate desc, paymentstrackingid desc;
end $$;

create or replace function getbeneficiarywiseutilization(v_userid bigint, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select payeename as "PAYEENAME", to_char(createddate, 'DD-MM-YYYY') as "DATE1", amount as "AMOUNT",
               schemename as "SCHEMENAME", ulbname as "ULBName", wardnumber as "WARDNUMBER"
          from lms_hm_payments(v_userid) where payeetype = 'BENEFICIARY' and posted = 'S'
         order by createddate desc, paymentstrackingid desc;
end $$;

create or replace function getdashboardulbs(v_userid bigint, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select a.accountid as "ACCOUNTID", u.ulbname as "ULBNAME"
          from accountmaster a join ulbmaster u on u.id = a.ulbid
         where u.isdelete = 0
           and (coalesce((select um.ulbid from usermaster um where um.userid = v_userid), 0) = 0
                or u.id = (select um.ulbid from usermaster um where um.userid = v_userid))
         order by u.ulbname;
end $$;

create or replace function getdashboardulbaddress(v_userid bigint, v_ulbids text, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select u.id as "ID", u.ulbname as "ULBNAME", u.longitude as "LONGITUDE", u.latitude as "LATITUDE"
          from ulbmaster u
         where u.isdelete = 0
           and (v_ulbids is null or u.id::text = any (string_to_array(replace(v_ulbids, ' ', ''), ',')))
           and (coalesce((select um.ulbid from usermaster um where um.userid = v_userid), 0) = 0
                or u.id = (select um.ulbid from usermaster um where um.userid = v_userid))
         order by u.ulbname;
end $$;
