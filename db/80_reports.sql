-- =============================================================================================
-- Reports (1): api/ReportsApi, the work of ReportsOrclBAL.cs to ReportsOrclBAL.5.cs.
-- The reports read the other areas' tables: paymentstracking (db/60_payments.sql) with its queue
-- rows (transactionqueue: modulename 'payments', transparticular = the payment's id),
-- accountmaster, ulbmaster/ulbchild, usermaster, useraudithistory.
-- =============================================================================================

-- A requested change of a payment's status (ChangePaymentStatus), waiting for a checker
-- (ApproveRejectPaymentStatusChange). paymenttype: 1 PROJECT, 2 AEOIEC, 3 ADMIN.
-- state: 0 waiting, 1 approved, 2 rejected.
create table if not exists paymentstatuschange (
    id          serial primary key,
    paymentid   int not null,
    paymenttype int not null,
    utrno       varchar(100),
    status      varchar(50),
    remark      varchar(500),
    state       int not null default 0,
    requestedby int,
    requesteddate timestamp not null default localtimestamp,
    decidedby   int,
    decideddate timestamp
);
create index if not exists paymentstatuschange_payment_idx on paymentstatuschange (paymentid, paymenttype);

-- A report's date filter as the screens send it: 'yyyy-MM-dd...' or 'dd-MM-yyyy'; '' / 'null' is none.
create or replace function lms_rpt_date(p text) returns date language plpgsql immutable as $$
begin
    if p is null or btrim(p) in ('', 'null', 'undefined') then return null; end if;
    if p ~ '^\d{4}-' then return to_date(substr(p, 1, 10), 'YYYY-MM-DD'); end if;
    return to_date(substr(p, 1, 10), 'DD-MM-YYYY');
end $$;

-- The project payments as the payment reports read them, filtered; newest first unless sortOrder is 'asc'.
create or replace function lms_rpt_payments(v_userid int, v_ulb int, v_childulb int, v_debit text, v_credit text,
    v_from text, v_to text, v_status text, v_sortorder text, v_refno text)
returns table (id int, debitaccountnumber text, creditaccountnumber text, debitaccountname text, creditaccountname text,
    amount numeric, comments text, refno text, status text, transactionstatus text, executiondate timestamp,
    debitdate timestamp, ulb text, childulbname text, executedby text, sturcturetypename text, tds numeric,
    rejectedremark text, utrnum text, reporttype text, newutrno text, reversalremark text, rn bigint, totalcount bigint)
language sql stable as $$
    select p.paymentstrackingid, da.accountnumber, coalesce(ca.accountnumber, p.creditaccountnumber),
           da.accountname, coalesce(ca.accountname, p.addhoqcrditacname), p.amount, p.comments::text,
           coalesce(p.refnumber, q.refno)::text, p.status::text, coalesce(q.transactionstatus, p.postingstatus)::text,
           p.createddate, q.updateddate, u.ulbname::text, c.name::text, um.firstname, 'Payment'::text, p.tds,
           p.rejectionremark::text, coalesce(q.utrno, q.tranrefno)::text, 'PROJECT'::text, sc.utrno::text, sc.remark::text,
           row_number() over (order by case when lower(coalesce(v_sortorder, '')) = 'asc' then p.paymentstrackingid else -p.paymentstrackingid end),
           count(*) over ()
    from paymentstracking p
    left join accountmaster da on da.accountid = p.debitaccountid
    left join accountmaster ca on ca.accountid = p.creditaccountid
    left join ulbmaster u on u.id = p.ulbid
    left join ulbchild c on c.id = p.childid
    left join usermaster um on um.userid = p.userid
    left join lateral (select * from transactionqueue t where t.modulename = 'payments' and t.transparticular = p.paymentstrackingid::text
                       order by t.transactionqueueid desc limit 1) q on true
    left join lateral (select * from paymentstatuschange c where c.paymentid = p.paymentstrackingid and c.paymenttype = 1 and c.state = 1
                       order by c.id desc limit 1) sc on true
    where (coalesce(v_userid, 0) = 0 or p.userid = v_userid
           or p.customerid in (select m.customerid from usercustomermapping m where m.userid = v_userid)
           or not exists (select 1 from usercustomermapping m where m.userid = v_userid))
      and (coalesce(v_ulb, 0) = 0 or p.ulbid = v_ulb)
      and (coalesce(v_childulb, 0) = 0 or p.childid = v_childulb)
      and (coalesce(v_debit, '') = '' or da.accountnumber = v_debit)
      and (coalesce(v_credit, '') = '' or coalesce(ca.accountnumber, p.creditaccountnumber) = v_credit)
      and (lms_rpt_date(v_from) is null or p.createddate::date >= lms_rpt_date(v_from))
      and (lms_rpt_date(v_to) is null or p.createddate::date <= lms_rpt_date(v_to))
      and (coalesce(v_status, '') in ('', 'null', 'All', 'ALL') or p.status ilike v_status or p.postingstatus ilike v_status
           or q.transactionstatus ilike v_status)
      and (coalesce(v_refno, '') in ('', 'null') or p.refnumber = v_refno or q.refno = v_refno or q.utrno = v_refno)
$$;

-- GetAllPaymentsReports: the payments of a report type (null, '' or PROJECT: the project payments), one page.
create or replace function adjustmentspaymentsreports(v_userid int, v_ulb int, v_debitaccountnumber text,
    v_creditaccountnumber text, v_fromdate text, v_todate text, v_status text, v_sortorder text, v_pageno int,
    v_pagesize int, v_isadjustment int, v_reporttype text, v_referencenumber text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select r.* from lms_rpt_payments(v_userid, v_ulb, 0, v_debitaccountnumber, v_creditaccountnumber, v_fromdate,
                                          v_todate, v_status, v_sortorder, v_referencenumber) r
        where coalesce(upper(v_reporttype), '') in ('', 'NULL', 'ALL', 'PROJECT')
          and r.rn > (greatest(coalesce(v_pageno, 1), 1) - 1) * coalesce(nullif(v_pagesize, 0), 1000000)
          and r.rn <= greatest(coalesce(v_pageno, 1), 1) * coalesce(nullif(v_pagesize, 0), 1000000)
        order by r.rn;
end $$;

-- GetProjectPaymentReportData sends the same without a reference number.
create or replace function adjustmentspaymentsreports(v_userid int, v_ulb int, v_debitaccountnumber text,
    v_creditaccountnumber text, v_fromdate text, v_todate text, v_status text, v_sortorder text, v_pageno int,
    v_pagesize int, v_isadjustment int, v_reporttype text, v_cursor inout refcursor)
language plpgsql as $$
begin
    v_cursor := adjustmentspaymentsreports(v_userid, v_ulb, v_debitaccountnumber, v_creditaccountnumber, v_fromdate,
        v_todate, v_status, v_sortorder, v_pageno, v_pagesize, v_isadjustment, v_reporttype, null::text, v_cursor);
end $$;

-- GetAllProjectPaymentsReports: the project payments of a ULB and child ULB, one page.
create or replace function paymentsreportslist(v_userid int, v_ulb int, v_childulb int, v_debitaccountnumber text,
    v_creditaccountnumber text, v_fromdate text, v_todate text, v_status text, v_sortorder text, v_pageno int,
    v_pagesize int, v_isadjustment int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select r.* from lms_rpt_payments(v_userid, v_ulb, v_childulb, v_debitaccountnumber, v_creditaccountnumber,
                                          v_fromdate, v_todate, v_status, v_sortorder, null) r
        where r.rn > (greatest(coalesce(v_pageno, 1), 1) - 1) * coalesce(nullif(v_pagesize, 0), 1000000)
          and r.rn <= greatest(coalesce(v_pageno, 1), 1) * coalesce(nullif(v_pagesize, 0), 1000000)
        order by r.rn;
end $$;

-- GetUserAuditHistory: the field changes of one user (0: all), by day and action, one page.
create or replace function udpgetuseraudithistory(v_userid int, v_userloginid int, v_pageno int, v_pagesize int,
    v_createddate date, v_action int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select * from (
            select coalesce(u.firstname, '') as firstname, coalesce(u.lastname, '') as lastname, h.fieldname, h.oldvalue,
                   h.newvalue, h.action, h.createddate, coalesce(m.firstname, '') as modifiedby,
                   row_number() over (order by h.createddate desc, h.userauditid desc) as rn, count(*) over () as totalcount
            from useraudithistory h
            left join usermaster u on u.userid = h.userid
            left join usermaster m on m.userid = h.createdby
            where (coalesce(v_userid, 0) = 0 or h.userid = v_userid)
              and (v_createddate is null or h.createddate::date = v_createddate)
              and (v_action is null or h.action = v_action)) r
        where r.rn > (greatest(coalesce(v_pageno, 1), 1) - 1) * coalesce(nullif(v_pagesize, 0), 1000000)
          and r.rn <= greatest(coalesce(v_pageno, 1), 1) * coalesce(nullif(v_pagesize, 0), 1000000)
        order by r.rn;
end $$;

-- GetTransactionStatus: the bank's status of a payment's (or its TDS's) latest queue row, the
-- payment's own status and the bank's answer (its error, if any).
create or replace function gettransactionstatusbypaymenttrackingid(p_paymenttrackingid int, p_istds int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select coalesce(q.transactionstatus, '') as transactionstatus, coalesce(p.status, '') as status,
               coalesce(q.apiresponse, '') as errordescription
        from transactionqueue q
        left join paymentstracking p on p.paymentstrackingid = p_paymenttrackingid
        where lower(q.modulename) in ('payments', 'payments tds')
          and q.transparticular = p_paymenttrackingid::text || case when p_istds = 1 then 'tds' else '' end
        order by q.transactionqueueid desc limit 1;
end $$;

-- GetTransactionReportTransactionStatus (Project Payment): the bank's status of one queue row.
create or replace function gettransactionstatusbytranid(p_transactionqueueid int, p_istds int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select coalesce(q.transactionstatus, '') as transactionstatus, q.status
        from transactionqueue q where q.transactionqueueid = p_transactionqueueid;
end $$;

-- GetTransactionStatusSweep: the bank's status of a sweep transfer (the sweep report's id, sweeptracking's),
-- from its latest queue row: the account-link sweeps queue it as transparticular 'CLMS<id>'.
create or replace function gettransactionstatusbysweepid(p_sweepid int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select coalesce(q.transactionstatus, '') as transactionstatus, q.status
        from transactionqueue q
        where lower(q.modulename) in ('account link sweep', 'account link reversesweep') and q.transparticular = 'CLMS' || p_sweepid
        order by q.transactionqueueid desc limit 1;
end $$;

-- GetULBIDsWithTechnicalError: the names of the ULBs with a payment whose posting ended in a technical error.
create or replace function get_ulbids_with_technical_error(v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select string_agg(distinct u.ulbname, ', ') as ulb_names
        from paymentstracking p
        join ulbmaster u on u.id = p.ulbid
        join transactionqueue q on lower(q.modulename) in ('payments', 'payments tds')
                               and q.transparticular in (p.paymentstrackingid::text, p.paymentstrackingid::text || 'tds')
        where q.status = 'E'
        having count(*) > 0;
end $$;

-- The module of a queue row as the transaction report names it (and its status check, retry and mark jobs switch on).
create or replace function lms_rpt_module(p_modulename text) returns text language sql immutable as $$
    select case when lower(p_modulename) in ('payments', 'payments tds') then 'Project Payment'
                when lower(p_modulename) = any (lms_pay_aeomodules()) then 'AANDOE And IEC'
                when lower(p_modulename) = any (lms_pay_adminmodules()) then 'Montoring And Supervision Expense'
                when lower(p_modulename) in ('adjustment', 'adjustment payments') then 'Adjustment Payment'
                when lower(p_modulename) in ('sweep', 'sweep tds', 'schemesweep') then 'Sweep'
                else coalesce(p_modulename, '') end
$$;

-- A queue row's status as a word: I initiated, P posted (waiting), S success, F failed, E error.
create or replace function lms_rpt_qstatus(p_status text) returns text language sql immutable as $$
    select case p_status when 'I' then 'Initiated' when 'P' then 'Pending' when 'S' then 'Success'
                         when 'F' then 'Failed' when 'E' then 'Failed' else coalesce(p_status, '') end
$$;

-- GetAllPaymentTransactionReports: the transfers sent to the bank (the queue rows), filtered, one page.
-- The account filters come encrypted; the queue holds the numbers as the posting sends them.
create or replace function transactionreportslist(v_userid int, v_debitaccountnumber text, v_creditaccountnumber text,
    v_fromdate text, v_todate text, v_status text, v_sortorder text, v_pageno int, v_pagesize int, v_refno text,
    v_tranmode text, v_module text, v_istds int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select * from (
            select q.transactionqueueid as id, q.debitacctno as debitaccountnumber, q.creditacctno as creditaccountnumber,
                   coalesce(q.debitaccname, '') as debitaccountname, coalesce(q.creditaccname, '') as creditaccountname,
                   q.txnamount as amount, coalesce(q.tranremarks, '') as comments, q.refno, lms_rpt_qstatus(q.status) as status,
                   q.createddate as executiondate, ''::text as structuretypename, lms_rpt_module(q.modulename) as module,
                   case when lower(q.modulename) like '% tds' or q.istds in ('1', 'Y', 'y', 'true') then 1 else 0 end as istds,
                   coalesce(q.transactionstatus, '') as transactionstatus, coalesce(q.utrno, q.tranrefno) as utrnum,
                   q.updateddate as debitdate,
                   row_number() over (order by case when lower(coalesce(v_sortorder, '')) = 'asc' then q.transactionqueueid
                                                    else -q.transactionqueueid end) as rn,
                   count(*) over () as totalcount
            from transactionqueue q
            where (coalesce(v_debitaccountnumber, '') = '' or v_debitaccountnumber in (q.debitacctno, lms_encrypt(q.debitacctno)))
              and (coalesce(v_creditaccountnumber, '') = '' or v_creditaccountnumber in (q.creditacctno, lms_encrypt(q.creditacctno)))
              and (lms_rpt_date(v_fromdate) is null or q.createddate::date >= lms_rpt_date(v_fromdate))
              and (lms_rpt_date(v_todate) is null or q.createddate::date <= lms_rpt_date(v_todate))
              and (coalesce(v_status, '') in ('', 'null', 'All', 'ALL') or q.status = v_status
                   or lms_rpt_qstatus(q.status) ilike v_status or q.transactionstatus ilike v_status)
              and (coalesce(v_refno, '') in ('', 'null') or v_refno in (q.refno, q.utrno, q.tranrefno))
              and (coalesce(v_tranmode, '') in ('', 'null', 'All', 'ALL') or q.transactionmode ilike v_tranmode)
              and (coalesce(v_module, '') in ('', 'null', 'All', 'ALL') or lms_rpt_module(q.modulename) = v_module)
              and (coalesce(v_istds, 0) = 0 or lower(q.modulename) like '% tds' or q.istds in ('1', 'Y', 'y', 'true'))) r
        where r.rn > (greatest(coalesce(v_pageno, 1), 1) - 1) * coalesce(nullif(v_pagesize, 0), 1000000)
          and r.rn <= greatest(coalesce(v_pageno, 1), 1) * coalesce(nullif(v_pagesize, 0), 1000000)
        order by r.rn;
end $$;

-- GetPaymentTdsDetailsById: a payment's deductions (TDS, IT, GST, security deposit).
create or replace function getpaymentstdsbyid(v_paymenttrackingid int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select p.paymentstrackingid as id, da.accountnumber as debitaccountnumber,
               coalesce(ca.accountnumber, p.creditaccountnumber) as creditaccountnumber, da.accountname as debitaccountname,
               coalesce(ca.accountname, p.addhoqcrditacname) as creditaccountname, p.amount, p.comments, p.refnumber as refno,
               p.status, p.tds, p.it, p.cgst, p.sgst, p.igst, p.secdep, 'Payment'::text as sturcturetypename
        from paymentstracking p
        left join accountmaster da on da.accountid = p.debitaccountid
        left join accountmaster ca on ca.accountid = p.creditaccountid
        where p.paymentstrackingid = v_paymenttrackingid;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Marking a project payment's transfer failed or successful by hand (MarkedAsFail / MarkedAsSuccess,
-- report type PROJECT), and the checked change of a payment's status with the bank's UTR.
-- ---------------------------------------------------------------------------------------------
-- Sets the payment's (or its TDS's) open queue rows to p_code (F or S) with a new reference, and the
-- payment's posting status with them; answers the rows changed.
create or replace function lms_rpt_mark(p_paymenttrackingid int, p_newrefno text, p_userid int, p_istds int, p_code text,
    p_from text[]) returns bigint[] language plpgsql as $$
declare
    v_ids bigint[];
begin
    with u as (
        update transactionqueue q
           set status = p_code, poststatus = case p_code when 'S' then 'Successful' else 'Failed' end,
               transactionstatus = case p_code when 'S' then 'SUCCESS' else 'FAILED' end,
               refno = coalesce(nullif(p_newrefno, ''), q.refno),
               utrno = case when p_code = 'S' then coalesce(nullif(p_newrefno, ''), q.utrno) else q.utrno end,
               updateddate = localtimestamp
         where lower(q.modulename) in ('payments', 'payments tds')
           and q.transparticular = p_paymenttrackingid::text || case when p_istds = 1 then 'tds' else '' end
           and q.status = any (p_from)
        returning q.transactionqueueid)
    select array_agg(transactionqueueid) into v_ids from u;
    if v_ids is not null and coalesce(p_istds, 0) = 0 then
        update paymentstracking
           set postingstatus = case p_code when 'S' then 'Successful' else 'Failed' end,
               refnumber = coalesce(nullif(p_newrefno, ''), refnumber), updatedby = p_userid, updateddate = localtimestamp
         where paymentstrackingid = p_paymenttrackingid;
    end if;
    return v_ids;
end $$;

create or replace function updatepaymentsstatusmarkedasfail(p_paymenttrackingid int, p_newrefno text, p_userid int,
    p_istds int, p_cursor inout refcursor)
language plpgsql as $$
declare
    v_ids bigint[] := lms_rpt_mark(p_paymenttrackingid, p_newrefno, p_userid, p_istds, 'F', array['I', 'P', 'E']);
begin
    open p_cursor for select q.transactionqueueid, q.status, q.refno from transactionqueue q where q.transactionqueueid = any (v_ids);
end $$;

create or replace function updatepaymentsstatusmarkedassuccess(p_paymenttrackingid int, p_newrefno text, p_userid int,
    p_istds int, p_cursor inout refcursor)
language plpgsql as $$
declare
    v_ids bigint[] := lms_rpt_mark(p_paymenttrackingid, p_newrefno, p_userid, p_istds, 'S', array['I', 'P', 'E', 'F']);
begin
    open p_cursor for select q.transactionqueueid, q.status, q.refno from transactionqueue q where q.transactionqueueid = any (v_ids);
end $$;


create or replace function lms_rpt_paytype(p text) returns int language sql immutable as $$
    select case upper(coalesce(p, '')) when 'PROJECT' then 1 when 'AEOIEC' then 2 when 'ADMIN' then 3
                else case when p ~ '^\d+$' then p::int else 0 end end
$$;

-- CheckUtrExists: a UTR the bank gave already, or one a waiting or approved change carries.
create or replace function check_utr_exists(p_utrno text, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select q.transactionqueueid as id from transactionqueue q where p_utrno in (q.utrno, q.tranrefno)
        union all
        select c.id from paymentstatuschange c where c.utrno = p_utrno and c.state in (0, 1);
end $$;

-- ChangePaymentStatus: records the change; Result 1, or 0 when the payment is unknown or a change
-- of it waits already.
create or replace function changepaymentstatusbypaymenttype(p_paymentid int, p_utrno text, p_userid int, p_paymenttype text,
    p_status text, p_remark text, p_cursor inout refcursor)
language plpgsql as $$
declare
    v_type int := lms_rpt_paytype(p_paymenttype);
    v_result int := 0;
begin
    if (v_type <> 1 or exists (select 1 from paymentstracking where paymentstrackingid = p_paymentid))
       and not exists (select 1 from paymentstatuschange where paymentid = p_paymentid and paymenttype = v_type and state = 0) then
        insert into paymentstatuschange (paymentid, paymenttype, utrno, status, remark, requestedby)
        values (p_paymentid, v_type, p_utrno, p_status, p_remark, p_userid);
        v_result := 1;
    end if;
    open p_cursor for select v_result as "Result";
end $$;

-- ApproveRejectPaymentStatusChange: decides the waiting change; an approved change of a project
-- payment becomes its posting status. Result 1, or 0 when no change waits.
create or replace function approverejectpaymentstatuschange(p_paymentid int, p_userid int, p_paymenttype text,
    p_approvereject text, p_cursor inout refcursor)
language plpgsql as $$
declare
    c paymentstatuschange;
    v_approve boolean := upper(coalesce(p_approvereject, '')) in ('A', '1', 'APPROVE', 'APPROVED', 'TRUE');
begin
    update paymentstatuschange
       set state = case when v_approve then 1 else 2 end, decidedby = p_userid, decideddate = localtimestamp
     where paymentid = p_paymentid and paymenttype = lms_rpt_paytype(p_paymenttype) and state = 0
    returning * into c;
    if c.id is not null and v_approve and c.paymenttype = 1 then
        update paymentstracking set postingstatus = c.status, updatedby = p_userid, updateddate = localtimestamp
         where paymentstrackingid = c.paymentid;
    end if;
    open p_cursor for select case when c.id is null then 0 else 1 end as "Result";
end $$;

-- ---------------------------------------------------------------------------------------------
-- Sweep reports (sweeptracking of db/42_account_links.sql)
-- ---------------------------------------------------------------------------------------------
-- A sweep transfer's status as a word: P checked (done), F failed, Q queued.
create or replace function lms_rpt_sweepstatus(p text) returns text language sql immutable as $$
    select case p when 'P' then 'Success' when 'F' then 'Failed' when 'Q' then 'Queued' else coalesce(p, '') end
$$;

-- GetAllSweepReports: the sweep transfers, filtered by the (encrypted) accounts, dates and status, one page.
create or replace function sweepreportslist(v_userid int, v_debitaccountnumber text, v_creditaccountnumber text,
    v_fromdate text, v_todate text, v_status text, v_sortorder text, v_pageno int, v_pagesize int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select * from (
            select t.transactionid as id, coalesce(fa.accountnumber, '') as debitaccountnumber,
                   coalesce(ta.accountnumber, '') as creditaccountnumber, coalesce(fa.accountname, '') as debitaccountname,
                   coalesce(ta.accountname, '') as creditaccountname, coalesce(t.balancetransfer, 0) as amount,
                   coalesce(t.errormessage, '') as comments, coalesce(t.refno, '') as refno,
                   lms_rpt_sweepstatus(t.transactionstatus) as status, t.createddate as executiondate,
                   coalesce(t.sweepmessage, 0) as step, coalesce(s.structurename, t.structuretype, '') as sturcturetypename,
                   row_number() over (order by case when lower(coalesce(v_sortorder, '')) = 'asc' then t.transactionid
                                                    else -t.transactionid end) as rn,
                   count(*) over () as totalcount
            from sweeptracking t
            left join accountmaster fa on fa.accountid = t.fromaccountid
            left join accountmaster ta on ta.accountid = t.toaccountid
            left join accountlinkstructure s on s.structureid::text = t.structuretype
            where (coalesce(v_debitaccountnumber, '') = '' or fa.accountnumber = v_debitaccountnumber)
              and (coalesce(v_creditaccountnumber, '') = '' or ta.accountnumber = v_creditaccountnumber)
              and (lms_rpt_date(v_fromdate) is null or t.createddate::date >= lms_rpt_date(v_fromdate))
              and (lms_rpt_date(v_todate) is null or t.createddate::date <= lms_rpt_date(v_todate))
              and (coalesce(v_status, '') in ('', 'null', 'All', 'ALL') or t.transactionstatus = v_status
                   or lms_rpt_sweepstatus(t.transactionstatus) ilike v_status)) r
        where r.rn > (greatest(coalesce(v_pageno, 1), 1) - 1) * coalesce(nullif(v_pagesize, 0), 1000000)
          and r.rn <= greatest(coalesce(v_pageno, 1), 1) * coalesce(nullif(v_pagesize, 0), 1000000)
        order by r.rn;
end $$;

-- GetAllSweepSummaryReports: the sweep transfers with their customer, newest first, one page. The
-- code binds no cursor, so the function hands its rows back as its own (implicit) result; the code
-- shows the names and numbers as they come, so they come in plain text.
create or replace function sweepsummaryreportslist(v_userid int, v_pageno int, v_pagesize int) returns refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select * from (
            select coalesce(cm.customername, '') as customername, coalesce(lms_acl_plain(fa.accountname), '') as fromaccountname,
                   coalesce(lms_acl_plain(fa.accountnumber), '') as fromaccountnumber,
                   coalesce(lms_acl_plain(ta.accountname), '') as toaccountname,
                   coalesce(lms_acl_plain(ta.accountnumber), '') as toaccountnumber,
                   coalesce(t.balancetransfer, 0) as balancetransfer,
                   case when t.isreversesweep = 1 then 'Reverse' else 'Forward' end as intresttype,
                   0::numeric as intrestamount, 0::numeric as sweepcharge, coalesce(t.sweepmessage::text, '') as sweepmessage,
                   lms_rpt_sweepstatus(t.transactionstatus) as sweepstatus, t.createddate, t.createddate as datefilter,
                   coalesce(t.refno, '') as utrno, coalesce(s.structurename, t.structuretype, '') as structuretype,
                   row_number() over (order by t.transactionid desc) as rn, count(*) over () as totalcount
            from sweeptracking t
            left join accountlinkmaster l on l.aclinkid = t.aclinkid
            left join customermaster cm on cm.custpkid = l.customerid
            left join accountmaster fa on fa.accountid = t.fromaccountid
            left join accountmaster ta on ta.accountid = t.toaccountid
            left join accountlinkstructure s on s.structureid::text = t.structuretype
            where coalesce(v_userid, 0) = 0
               or not exists (select 1 from usercustomermapping m where m.userid = v_userid)
               or l.customerid in (select m.customerid from usercustomermapping m where m.userid = v_userid)) r
        where r.rn > (greatest(coalesce(v_pageno, 1), 1) - 1) * coalesce(nullif(v_pagesize, 0), 1000000)
          and r.rn <= greatest(coalesce(v_pageno, 1), 1) * coalesce(nullif(v_pagesize, 0), 1000000)
        order by r.rn;
    return c;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Sweep report exports: SaveExportDetails queues a request with the report's filters for the
-- export service, which writes the file and its name; GetExportSweepReportUser lists a user's requests.
-- ---------------------------------------------------------------------------------------------
create table if not exists exportsweepqueue (
    id                  serial primary key,
    debitaccountnumber  text,            -- encrypted
    creditaccountnumber text,            -- encrypted
    fromdate            varchar(30),
    todate              varchar(30),
    status              varchar(50),
    createdby           int,
    filename            varchar(500),
    servicestatus       varchar(50),
    totalcount          varchar(20),
    createddate         timestamp not null default localtimestamp,
    updateddate         timestamp
);

create or replace function saveexportsweepdetails(v_debitaccountnumber text, v_creditaccountnumber text, v_fromdate text,
    v_todate text, v_status text, v_createdby text, v_filename text, v_servicestatus text, v_totalcount text,
    p_cursor inout refcursor default null)
language plpgsql as $$
declare
    v_id int;
begin
    insert into exportsweepqueue (debitaccountnumber, creditaccountnumber, fromdate, todate, status, createdby, filename,
                                  servicestatus, totalcount)
    values (nullif(v_debitaccountnumber, ''), nullif(v_creditaccountnumber, ''), v_fromdate, v_todate, v_status,
            lms_int(v_createdby), coalesce(v_filename, ''), coalesce(nullif(v_servicestatus, ''), 'Pending'), v_totalcount)
    returning id into v_id;
    open p_cursor for select v_id as id;
end $$;

create or replace function getexportsweepreportuser(v_userid text, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select e.createddate, coalesce(e.filename, '') as filename, e.servicestatus
        from exportsweepqueue e where e.createdby = lms_int(v_userid)
        order by e.id desc;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Retry of one transfer of the transaction report (GetTransactionReportRetryPosting, Project
-- Payment) and the sweep retry's check.
-- ---------------------------------------------------------------------------------------------
-- A failed transfer goes to the bank again under a new reference (lms_pay_ref of db/60_payments.sql
-- gives one when the queue is read), never under the one the bank has refused.
create or replace function project_payment_retry(p_transactionid int) returns refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    update transactionqueue set refno = null, tranrefno = null, updateddate = localtimestamp
     where transactionqueueid = p_transactionid and status in ('F', 'E') and lower(modulename) in ('payments', 'payments tds');
    open c for select transactionqueueid, status from transactionqueue where transactionqueueid = p_transactionid;
    return c;
end $$;

-- isUlbTransactionPending: 'Found' when another transfer from the same account waits at the bank
-- or ended in a posting error, else 'Not Found'. v_id is the sweep's (RetryPostingSweep), whose own
-- queue rows are 'CLMS<id>'.
create or replace function isulbtransactionpending(v_acc text, v_id int, v_result inout refcursor)
language plpgsql as $$
begin
    open v_result for
        select case when exists (select 1 from transactionqueue q where q.debitacctno in (v_acc, lms_encrypt(v_acc))
                                   and q.transparticular is distinct from 'CLMS' || v_id and q.status in ('P', 'E'))
                    then 'Found' else 'Not Found' end as msg;
end $$;

-- =============================================================================================
-- Reports (1), part h24: the ULB (A & OE / IEC) and admin-expense payment reports (payments of
-- db/62_payments_ulb.sql with their queue rows: transparticular the payment's id, '<id>tds' its
-- TDS), their deductions, transaction status, retry and mark failed/success; the adjustment
-- transaction report; the account audit history (accountaudithistory of db/40_accounts.sql).
-- =============================================================================================
-- What the bank made of a payment, as marked from the reports (the workflow keeps status).
alter table aeoandiecpaymentstracking add column if not exists postingstatus varchar(50);
alter table adminexpensepaymentstracking add column if not exists postingstatus varchar(50);

-- The latest queue row of a payment (p_istds 1: of its TDS) among the given modules.
create or replace function lms_r24_lastq(p_modules text[], p_paymentid int, p_istds int) returns transactionqueue
language sql stable as $$
    select q.* from transactionqueue q
    where lower(q.modulename) = any (p_modules)
      and q.transparticular = p_paymentid::text || case when p_istds = 1 then 'tds' else '' end
    order by q.transactionqueueid desc limit 1
$$;

-- The rows of one page: rn counts from 1.
create or replace function lms_rpt_onpage(p_rn bigint, p_pageno int, p_pagesize int) returns boolean
language sql immutable as $$
    select p_rn > (greatest(coalesce(p_pageno, 1), 1) - 1) * coalesce(nullif(p_pagesize, 0), 1000000)
       and p_rn <= greatest(coalesce(p_pageno, 1), 1) * coalesce(nullif(p_pagesize, 0), 1000000)
$$;

-- GetAllAeoAndIecPaymentsReports: the A & OE / IEC payments of the user's ULB (a user without one:
-- every ULB) and of the chosen ULB, filtered by the (encrypted) accounts, dates and status, one page.
-- ExecutedBy is "<first name> <last name>" as stored (encrypted), the code splits it at the space.
create or replace function aeoandiecpaymentsreportslist(v_userid int, v_ulb int, v_debitaccountnumber text,
    v_creditaccountnumber text, v_fromdate text, v_todate text, v_status text, v_sortorder text, v_pageno int,
    v_pagesize int, v_isadjustment int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_userulb int := lms55_userulb(v_userid);
begin
    open v_cursor for
        select * from (
            select t.aeoandiecpaymentid as id, coalesce(a.accountnumber, '') as debitaccountnumber,
                   coalesce(p.accountnumber, '') as creditaccountnumber, coalesce(a.accountname, '') as debitaccountname,
                   coalesce(p.payeename, '') as creditaccountname, coalesce(p.payeetype, '') as payeetype, t.amount,
                   coalesce(t.remark, '') as comments, t.tds, coalesce(q.refno, '') as refno, t.status,
                   coalesce(t.postingstatus, q.transactionstatus, '') as transactionstatus, t.createddate as executiondate,
                   q.updateddate as debitdate, coalesce(u.ulbname, '') as ulb,
                   coalesce(um.firstname, '') || ' ' || coalesce(um.lastname, '') as executedby,
                   lms_ulbpay_configname(t.configtype) as sturcturetypename, coalesce(t.rejectionremark, '') as rejectedremark,
                   coalesce(q.utrno, q.tranrefno, '') as utrnum, coalesce(c.name, '') as childulbname,
                   row_number() over (order by case when lower(coalesce(v_sortorder, '')) = 'asc' then t.aeoandiecpaymentid
                                                    else -t.aeoandiecpaymentid end) as rn,
                   count(*) over () as totalcount
            from aeoandiecpaymentstracking t
            left join accountmaster a on a.accountid = t.ulbaccountid
            left join aeoandiecpayeemaster p on p.payeeid = t.configid
            left join ulbmaster u on u.id = t.ulbid
            left join ulbchild c on c.id = t.childulbid
            left join usermaster um on um.userid = coalesce(t.updatedby, t.userid)
            left join lateral lms_r24_lastq(lms_pay_aeomodules(), t.aeoandiecpaymentid, 0) q on true
            where (v_userulb is null or t.ulbid = v_userulb)
              and (coalesce(v_ulb, 0) = 0 or t.ulbid = v_ulb)
              and (coalesce(v_debitaccountnumber, '') = '' or a.accountnumber = v_debitaccountnumber)
              and (coalesce(v_creditaccountnumber, '') = '' or p.accountnumber = v_creditaccountnumber)
              and (lms_rpt_date(v_fromdate) is null or t.createddate::date >= lms_rpt_date(v_fromdate))
              and (lms_rpt_date(v_todate) is null or t.createddate::date <= lms_rpt_date(v_todate))
              and (coalesce(v_status, '') in ('', 'null', 'All', 'ALL') or t.status ilike v_status or t.postingstatus ilike v_status
                   or q.transactionstatus ilike v_status or lms_rpt_qstatus(q.status) ilike v_status)) r
        where lms_rpt_onpage(r.rn, v_pageno, v_pagesize)
        order by r.rn;
end $$;

-- GetAllAdminPaymentsReports: the admin-expense payments (from an SNA account; no ULB), filtered as above, one page.
create or replace function adminpaymentsreportslist(v_userid int, v_ulb int, v_debitaccountnumber text,
    v_creditaccountnumber text, v_fromdate text, v_todate text, v_status text, v_sortorder text, v_pageno int,
    v_pagesize int, v_isadjustment int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select * from (
            select t.adminexpensepaymentid as id, coalesce(a.accountnumber, '') as debitaccountnumber,
                   coalesce(p.accountnumber, '') as creditaccountnumber, coalesce(a.accountname, '') as debitaccountname,
                   coalesce(p.payeename, '') as creditaccountname, t.amount, coalesce(t.remark, '') as comments, t.tds,
                   coalesce(q.refno, '') as refno, t.status, coalesce(t.postingstatus, q.transactionstatus, '') as transactionstatus,
                   t.createddate as executiondate, q.updateddate as debitdate,
                   coalesce(um.firstname, '') || ' ' || coalesce(um.lastname, '') as executedby,
                   'Admin Expense'::text as sturcturetypename, coalesce(t.rejectionremark, '') as rejectedremark,
                   coalesce(q.utrno, q.tranrefno, '') as utrnum,
                   row_number() over (order by case when lower(coalesce(v_sortorder, '')) = 'asc' then t.adminexpensepaymentid
                                                    else -t.adminexpensepaymentid end) as rn,
                   count(*) over () as totalcount
            from adminexpensepaymentstracking t
            left join accountmaster a on a.accountid = t.snaaccountid
            left join payeemaster p on p.payeeid = t.payeeid
            left join usermaster um on um.userid = coalesce(t.updatedby, t.userid)
            left join lateral lms_r24_lastq(lms_pay_adminmodules(), t.adminexpensepaymentid, 0) q on true
            where (coalesce(v_debitaccountnumber, '') = '' or a.accountnumber = v_debitaccountnumber)
              and (coalesce(v_creditaccountnumber, '') = '' or p.accountnumber = v_creditaccountnumber)
              and (lms_rpt_date(v_fromdate) is null or t.createddate::date >= lms_rpt_date(v_fromdate))
              and (lms_rpt_date(v_todate) is null or t.createddate::date <= lms_rpt_date(v_todate))
              and (coalesce(v_status, '') in ('', 'null', 'All', 'ALL') or t.status ilike v_status or t.postingstatus ilike v_status
                   or q.transactionstatus ilike v_status or lms_rpt_qstatus(q.status) ilike v_status)) r
        where lms_rpt_onpage(r.rn, v_pageno, v_pagesize)
        order by r.rn;
end $$;

-- A payment's deductions (TDS, IT, GST, security deposit) by its type: 1 (or PROJECT) a project
-- payment, 2 (AEOIEC) an A & OE / IEC payment, 3 (ADMIN) an admin-expense payment.
create or replace function lms_r24_taxes(p_type int, p_id int)
returns table (id int, debitaccountnumber text, creditaccountnumber text, debitaccountname text, creditaccountname text,
               amount numeric, comments text, refno text, status text, tds numeric, it numeric, cgst numeric, sgst numeric,
               igst numeric, secdep numeric, sturcturetypename text)
language sql stable as $$
    select p.paymentstrackingid, da.accountnumber, coalesce(ca.accountnumber, p.creditaccountnumber), da.accountname,
           coalesce(ca.accountname, p.addhoqcrditacname), p.amount, p.comments::text, p.refnumber::text, p.status::text,
           p.tds, p.it, p.cgst, p.sgst, p.igst, p.secdep, 'Payment'::text
    from paymentstracking p
    left join accountmaster da on da.accountid = p.debitaccountid
    left join accountmaster ca on ca.accountid = p.creditaccountid
    where p_type = 1 and p.paymentstrackingid = p_id
    union all
    select t.aeoandiecpaymentid, a.accountnumber, p.accountnumber, a.accountname, p.payeename, t.amount, t.remark::text,
           (lms_r24_lastq(lms_pay_aeomodules(), t.aeoandiecpaymentid, 0)).refno::text, t.status::text,
           t.tds, t.it, t.cgst, t.sgst, t.igst, t.secdep, lms_ulbpay_configname(t.configtype)
    from aeoandiecpaymentstracking t
    left join accountmaster a on a.accountid = t.ulbaccountid
    left join aeoandiecpayeemaster p on p.payeeid = t.configid
    where p_type = 2 and t.aeoandiecpaymentid = p_id
    union all
    select t.adminexpensepaymentid, a.accountnumber, p.accountnumber, a.accountname, p.payeename, t.amount, t.remark::text,
           (lms_r24_lastq(lms_pay_adminmodules(), t.adminexpensepaymentid, 0)).refno::text, t.status::text,
           t.tds, t.it, t.cgst, t.sgst, t.igst, t.secdep, 'Admin Expense'::text
    from adminexpensepaymentstracking t
    left join accountmaster a on a.accountid = t.snaaccountid
    left join payeemaster p on p.payeeid = t.payeeid
    where p_type = 3 and t.adminexpensepaymentid = p_id
$$;

-- GetAllAeoAndIecTdsDetailsById, GetAdmExpTdsDetailsById, GetPaymentTaxDetailsbyPaymentIdAndType.
create or replace function getaoeniectdsbyid(v_aeoandiecpaymentid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select * from lms_r24_taxes(2, v_aeoandiecpaymentid);
end $$;

create or replace function getadmexpstdsbyid(v_adminexpensepaymentid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select * from lms_r24_taxes(3, v_adminexpensepaymentid);
end $$;

create or replace function getpaymentstaxdetailsbyidandtype(v_paymentid int, v_paymenttype text, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select * from lms_r24_taxes(lms_rpt_paytype(v_paymenttype), v_paymentid);
end $$;

-- The bank's status of a payment's latest queue row (p_istds 1: its TDS), or of one queue row of the module.
create or replace function getaeoandiectransactionstatusbypaymenttrackingid(p_paymenttrackingid int, p_istds int,
    p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select coalesce(q.transactionstatus, '') as transactionstatus, q.status
        from lms_r24_lastq(lms_pay_aeomodules(), p_paymenttrackingid, p_istds) q where q.transactionqueueid is not null;
end $$;

create or replace function getadminexpensetransactionstatusbypaymenttrackingid(p_paymenttrackingid int, p_istds int,
    p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select coalesce(q.transactionstatus, '') as transactionstatus, q.status
        from lms_r24_lastq(lms_pay_adminmodules(), p_paymenttrackingid, p_istds) q where q.transactionqueueid is not null;
end $$;

create or replace function getaeoandiectransactionstatusbypaymenttransid(p_transactionqueueid int, p_istds int,
    p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select coalesce(q.transactionstatus, '') as transactionstatus, q.status from transactionqueue q
        where q.transactionqueueid = p_transactionqueueid and lower(q.modulename) = any (lms_pay_aeomodules());
end $$;

create or replace function getadminexpensetransactionstatusbytransid(p_transactionqueueid int, p_istds int,
    p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select coalesce(q.transactionstatus, '') as transactionstatus, q.status from transactionqueue q
        where q.transactionqueueid = p_transactionqueueid and lower(q.modulename) = any (lms_pay_adminmodules());
end $$;

-- Retry: a failed transfer goes to the bank again under a new reference (lms_pay_ref of
-- db/60_payments.sql gives one when the queue is read). ADMIN_PAYMENT_RETRY takes the admin-expense
-- payment (AdminExpenseRetryPosting), AOEIEC_PAYMENT_RETRY one queue row of an A & OE / IEC or
-- admin-expense payment (the transaction report's retry of such a row).
create or replace function lms_r24_renew(p_ids bigint[]) returns refcursor language plpgsql as $$
declare
    c refcursor;
begin
    update transactionqueue set refno = null, tranrefno = null, updateddate = localtimestamp
     where transactionqueueid = any (p_ids) and status in ('F', 'E');
    open c for select transactionqueueid, status from transactionqueue where transactionqueueid = any (p_ids);
    return c;
end $$;

create or replace function admin_payment_retry(p_transactionid int) returns refcursor language plpgsql as $$
begin
    return lms_r24_renew(array(select q.transactionqueueid from transactionqueue q
                               where lower(q.modulename) = any (lms_pay_adminmodules())
                                 and q.transparticular in (p_transactionid::text, p_transactionid::text || 'tds')));
end $$;

create or replace function aoeiec_payment_retry(p_transactionid int) returns refcursor language plpgsql as $$
begin
    return lms_r24_renew(array(select q.transactionqueueid from transactionqueue q
                               where q.transactionqueueid = p_transactionid
                                 and lower(q.modulename) = any (lms_pay_aeomodules() || lms_pay_adminmodules())));
end $$;

-- Marks a payment's (or its TDS's) queue rows in one of p_from as p_code (F or S) with the new
-- reference, and the payment's posting status with them (lms_rpt_mark does this for project payments).
create or replace function lms_r24_markq(p_modules text[], p_paymentid int, p_newrefno text, p_istds int, p_code text,
    p_from text[]) returns bigint[] language plpgsql as $$
declare
    v_ids bigint[];
begin
    with u as (
        update transactionqueue q
           set status = p_code, poststatus = case p_code when 'S' then 'Successful' else 'Failed' end,
               transactionstatus = case p_code when 'S' then 'SUCCESS' else 'FAILED' end,
               refno = coalesce(nullif(p_newrefno, ''), q.refno),
               utrno = case when p_code = 'S' then coalesce(nullif(p_newrefno, ''), q.utrno) else q.utrno end,
               updateddate = localtimestamp
         where lower(q.modulename) = any (p_modules)
           and q.transparticular = p_paymentid::text || case when p_istds = 1 then 'tds' else '' end
           and q.status = any (p_from)
        returning q.transactionqueueid)
    select array_agg(transactionqueueid) into v_ids from u;
    return v_ids;
end $$;

create or replace function lms_r24_markpayment(p_admin boolean, p_paymentid int, p_newrefno text, p_userid int, p_istds int,
    p_code text) returns refcursor language plpgsql as $$
declare
    c refcursor;
    v_ids bigint[] := lms_r24_markq(case when p_admin then lms_pay_adminmodules() else lms_pay_aeomodules() end, p_paymentid,
                                    p_newrefno, p_istds, p_code,
                                    case p_code when 'S' then array['I', 'P', 'E', 'F'] else array['I', 'P', 'E'] end);
    v_posting text := case p_code when 'S' then 'Successful' else 'Failed' end;
begin
    if v_ids is not null and coalesce(p_istds, 0) = 0 then
        if p_admin then
            update adminexpensepaymentstracking set postingstatus = v_posting, updatedby = p_userid, updateddate = localtimestamp
             where adminexpensepaymentid = p_paymentid;
        else
            update aeoandiecpaymentstracking set postingstatus = v_posting, updatedby = p_userid, updateddate = localtimestamp
             where aeoandiecpaymentid = p_paymentid;
        end if;
    end if;
    open c for select q.transactionqueueid, q.status, q.refno from transactionqueue q where q.transactionqueueid = any (v_ids);
    return c;
end $$;

create or replace function updatepaymentsstatusaeoniecmarkedasfail(p_aeoandiecpaymentid int, p_newrefno text, p_userid int,
    p_istds int, p_cursor inout refcursor)
language plpgsql as $$
begin
    p_cursor := lms_r24_markpayment(false, p_aeoandiecpaymentid, p_newrefno, p_userid, p_istds, 'F');
end $$;

create or replace function updatepaymentsstatusaeoniecmarkedassuccess(p_aeoandiecpaymentid int, p_newrefno text, p_userid int,
    p_istds int, p_cursor inout refcursor)
language plpgsql as $$
begin
    p_cursor := lms_r24_markpayment(false, p_aeoandiecpaymentid, p_newrefno, p_userid, p_istds, 'S');
end $$;

create or replace function updatepaymentsstatusadminexpensemarkedasfail(p_adminexpensepaymenttrackingid int, p_newrefno text,
    p_userid int, p_istds int, p_cursor inout refcursor)
language plpgsql as $$
begin
    p_cursor := lms_r24_markpayment(true, p_adminexpensepaymenttrackingid, p_newrefno, p_userid, p_istds, 'F');
end $$;

create or replace function updatepaymentsstatusadminexpensemarkedassuccess(p_adminexpensepaymenttrackingid int, p_newrefno text,
    p_userid int, p_istds int, p_cursor inout refcursor)
language plpgsql as $$
begin
    p_cursor := lms_r24_markpayment(true, p_adminexpensepaymenttrackingid, p_newrefno, p_userid, p_istds, 'S');
end $$;

-- GetAllAdjustmentPaymentTransactionReports: the returned transfers that the adjustment files name
-- (api/AdjustmentPaymentApi, db/62_payments_ulb.sql: paymentadjustment, a row a transfer with its old
-- and new UTR, status and remark; paymentadjustmentfile; the return queued once approved as
-- reversalqueueid), with the transfer's accounts and amount; filtered by the (encrypted) accounts,
-- dates, status, module, reference and payment type (1/2/3 or PROJECT, AEOIEC, ADMIN), one page.
create or replace function adjustmenttransactionreportslist(v_userid int, v_debitaccountnumber text, v_creditaccountnumber text,
    v_fromdate text, v_todate text, v_status text, v_sortorder text, v_pageno int, v_pagesize int, v_reporttype text,
    v_referencenumber text, v_paymenttype text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select * from (
            select q.transactionqueueid, q.debitacctno, q.creditacctno, q.debitaccname, q.creditaccname, q.txnamount, q.refno,
                   a.newutr as newutrnumber, coalesce(q.utrno, q.tranrefno, a.oldutr) as utrnum,
                   coalesce(rq.createddate, f.updateddate, a.createddate) as laststatusdate, lms_rpt_qstatus(q.status) as status,
                   a.status as paymentstatus, coalesce(a.remark, '') as reversalremark,
                   case a.paymenttype when 1 then 'PROJECT' when 2 then 'AEOIEC' when 3 then 'ADMIN' else a.paymenttype::text end
                       as paymenttype,
                   row_number() over (order by case when lower(coalesce(v_sortorder, '')) = 'asc' then a.id else -a.id end) as rn,
                   count(*) over () as totalcount
            from paymentadjustment a
            join transactionqueue q on q.transactionqueueid = a.transactionqueueid
            left join paymentadjustmentfile f on f.id = a.importid
            left join transactionqueue rq on rq.transactionqueueid = a.reversalqueueid
            where (coalesce(v_debitaccountnumber, '') = '' or v_debitaccountnumber in (q.debitacctno, lms_encrypt(q.debitacctno)))
              and (coalesce(v_creditaccountnumber, '') = '' or v_creditaccountnumber in (q.creditacctno, lms_encrypt(q.creditacctno)))
              and (lms_rpt_date(v_fromdate) is null or a.createddate::date >= lms_rpt_date(v_fromdate))
              and (lms_rpt_date(v_todate) is null or a.createddate::date <= lms_rpt_date(v_todate))
              and (coalesce(v_status, '') in ('', 'null', 'All', 'ALL') or a.status ilike v_status or lms_rpt_qstatus(q.status) ilike v_status)
              and (coalesce(v_reporttype, '') in ('', 'null', 'All', 'ALL') or lms_rpt_module(q.modulename) = v_reporttype)
              and (coalesce(v_referencenumber, '') in ('', 'null') or v_referencenumber in (q.refno, q.utrno, q.tranrefno, a.oldutr, a.newutr))
              and (coalesce(v_paymenttype, '') in ('', 'null', 'All', 'ALL') or lms_rpt_paytype(v_paymenttype) = a.paymenttype)) r
        where lms_rpt_onpage(r.rn, v_pageno, v_pagesize)
        order by r.rn;
end $$;

-- fnGetAccountAuditHistory: the field changes of one account (0: all), by day and action, one page.
create or replace function udpgetaccountaudithistory(v_accountid int, v_userloginid int, v_pageno int, v_pagesize int,
    v_createddate date, v_action int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select * from (
            select coalesce(a.accountname, '') as accountname, h.fieldname, h.oldvalue, h.newvalue, h.action, h.createddate,
                   coalesce(m.firstname, '') as modifiedby,
                   row_number() over (order by h.createddate desc, h.id desc) as rn, count(*) over () as totalcount
            from accountaudithistory h
            left join accountmaster a on a.accountid = h.accountid
            left join usermaster m on m.userid = h.createdby
            where (coalesce(v_accountid, 0) = 0 or h.accountid = v_accountid)
              and (v_createddate is null or h.createddate::date = v_createddate)
              and (v_action is null or h.action = v_action)) r
        where lms_rpt_onpage(r.rn, v_pageno, v_pagesize)
        order by r.rn;
end $$;
