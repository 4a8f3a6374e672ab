-- =============================================================================================
-- Payments (api/PaymentsApi) and the posting to the bank (PostingSchedular.PaymentsServices).
-- Tables: paymentstracking (the payments; status is the workflow stage of module 'Payments', then
-- the posting's outcome), paymentlimitledger (adjustLimitPayments), paymentotp (approval OTPs),
-- holidaymaster (the holiday check). The queue is transactionqueue (db/42_account_links.sql);
-- this file adds the posting's columns to it.
-- =============================================================================================

create table if not exists paymentstracking (
    paymentstrackingid          serial primary key,
    debitaccountid              int,
    creditaccountid             int,
    creditaccountnumber         text,            -- encrypted
    amount                      numeric(20, 2) not null default 0,
    comments                    varchar(500),
    structureid                 int,
    userid                      int,
    batchid                     bigint not null default 0,
    customerid                  bigint,
    addhoqcrditacifsc           varchar(20),
    addhoqcrditacname           text,            -- encrypted
    addhoqcrditaccode           varchar(50),
    addhoqcrditacaddress        varchar(500),
    addhoqcrditmobile           text,
    addhoqcrditacemailid        varchar(200),
    debitisnotionalpoolaccount  varchar(5),
    debitmappedaccountid        varchar(20),
    creditisnotionalpoolaccount varchar(5),
    creditmappedaccountid       varchar(20),
    schemeid                    int,
    subschemeid                 int,
    workorderid                 int,
    payeetype                   int,
    payeeid                     int,
    invoiceid                   varchar(100),
    invoicefile                 varchar(500),
    tds                         numeric(20, 2) not null default 0,
    it                          numeric(20, 2) not null default 0,
    igst                        numeric(20, 2) not null default 0,
    cgst                        numeric(20, 2) not null default 0,
    sgst                        numeric(20, 2) not null default 0,
    secdep                      numeric(20, 2) not null default 0,
    mobileauthentication        int not null default 0,
    ulbid                       int,
    childid                     int,
    status                      varchar(200) not null default '',
    isexecuted                  int not null default 0,
    refnumber                   varchar(100),
    postingstatus               varchar(50),
    beforebalda                 numeric(20, 2), afterbalda numeric(20, 2), beforebalca numeric(20, 2), afterbalca numeric(20, 2),
    approvedrejected            int not null default 0,
    rejectionremark             varchar(500),
    createddate                 timestamp not null default localtimestamp,
    updatedby                   int,
    updateddate                 timestamp
);
create index if not exists paymentstracking_customer_idx on paymentstracking (customerid);

create table if not exists paymentlimitledger (
    id          serial primary key,
    userid      int,
    paymentid   bigint,
    debitcredit varchar(10),
    amount      numeric(20, 2),
    createddate timestamp not null default localtimestamp
);

-- The posting's result on the queue row (sp_updateTransactionQueue and its twins).
alter table transactionqueue add column if not exists apiresponse text;
alter table transactionqueue add column if not exists apirequest text;
alter table transactionqueue add column if not exists transactionstatus varchar(4000);
alter table transactionqueue add column if not exists poststatus varchar(50);
alter table transactionqueue add column if not exists poststep int;
alter table transactionqueue add column if not exists utrno varchar(100);
alter table transactionqueue add column if not exists tranrefno varchar(100);

-- ---------------------------------------------------------------------------------------------
-- The payments list, add, approval and execution (ADDPAYMENTSTRACKING)
-- ---------------------------------------------------------------------------------------------
create or replace function lms_pay_ids(p_ids text) returns setof int language sql immutable as $$
    select s::int from unnest(string_to_array(coalesce(p_ids, ''), ',')) s where s ~ '^\s*-?\d+\s*$'
$$;

drop function if exists lms_pay_rows(int);
create or replace function lms_pay_rows(p_userid int)
returns table (paymentstrackingid int, debitaccountid int, debitachname text, creditaccountid int, creditachname text,
               debitaccountnumber text, creditaccountnumber text, structureid int, structuretypename text, comments text,
               amount numeric, isexecuted int, refnumber text, userid int, actionuserids text, status text,
               debitifsc text, creditifsc text, debitachmobile text, creditachmobile text, debitbankname text,
               creditbankname text, batchid bigint, solid text, creditsolid text, customerid bigint, customername text,
               mmid text, creditachcode text, crdeitachaddress text, creditachemailid text,
               debitisnotionalpoolaccount text, debitmappedaccountid text, creditisnotionalpoolaccount text,
               creditmappedaccountid text, scheme text, subscheme text, workorder text, payeetype text,
               mobileauthentication int, debitnotionalaccountnumber text, tds numeric, it numeric, cgst numeric,
               sgst numeric, igst numeric, secdep numeric, jobcardnumber text, exeutiondate text,
               creditnotionalaccountnumber text)
language sql stable as $$
    select p.paymentstrackingid, p.debitaccountid, d.accountname, coalesce(p.creditaccountid, 0),
           coalesce(c.accountname, p.addhoqcrditacname), d.accountnumber, coalesce(c.accountnumber, p.creditaccountnumber),
           coalesce(p.structureid, 0), ''::text, coalesce(p.comments, ''), p.amount, p.isexecuted, coalesce(p.refnumber, ''),
           p.userid, lms_wf_path('Payments', p.paymentstrackingid, 0, p_userid), p.status,
           coalesce(db.ifsccode, ''), coalesce(cb.ifsccode, p.addhoqcrditacifsc, ''), coalesce(d.mobilenumber, ''),
           coalesce(c.mobilenumber, ''), coalesce(d.bankname, db.bankname, ''),
           coalesce(c.bankname, cb.bankname, (select i.bankname from ifscmaster i where i.ifsccode = p.addhoqcrditacifsc limit 1), ''),
           p.batchid, coalesce(db.solid, ''), coalesce(cb.solid, ''), p.customerid, coalesce(cu.customername, ''), ''::text,
           coalesce(p.addhoqcrditaccode, c.accountcode, ''), coalesce(p.addhoqcrditacaddress, ''), coalesce(p.addhoqcrditacemailid, ''),
           coalesce(p.debitisnotionalpoolaccount, ''), coalesce(p.debitmappedaccountid, ''),
           coalesce(p.creditisnotionalpoolaccount, ''), coalesce(p.creditmappedaccountid, ''),
           coalesce((select s.smschemename from schememaster s where s.smschemeid = p.schemeid), ''),
           ''::text, coalesce((select w.workordernumber from workordermaster w where w.workorderid = p.workorderid), ''),
           coalesce(p.payeetype::text, ''), p.mobileauthentication, d.accountnumber,
           p.tds, p.it, p.cgst, p.sgst, p.igst, p.secdep, ''::text, to_char(p.createddate, 'DD-MM-YYYY HH24:MI:SS'),
           coalesce(c.accountnumber, p.creditaccountnumber)
    from paymentstracking p
    left join accountmaster d on d.accountid = p.debitaccountid
    left join branchmaster db on db.branchid = d.branchid
    left join accountmaster c on c.accountid = p.creditaccountid
    left join branchmaster cb on cb.branchid = c.branchid
    left join customermaster cu on cu.custpkid = p.customerid
$$;

create or replace function addpaymentstracking(
    p_debitaccountid int, p_creditaccountid int, p_creditaccountnumber text, p_amount numeric, p_comments text,
    p_structureid int, p_userid int, p_batchid bigint, p_action text, p_paymentstrackingid int, p_customerid bigint,
    p_pageno int, p_pagesize int, p_sortvalue text, p_filterschemename text, p_filtersubschemename text,
    p_filterworkorder text, p_filteramount text, p_filtercomments text, p_filterstatus text, p_ids text,
    p_addhoqcrditacifsc text, p_addhoqcrditacname text, p_addhoqcrditaccode text, p_addhoqcrditacaddress text,
    p_addhoqcrditmobile text, p_addhoqcrditacemailid text, p_debitisnotionalpoolaccount text,
    p_debitmappedaccountid text, p_creditisnotionalpoolaccount text, p_creditmappedaccountid text,
    p_canusercreate int, p_schemeid int, p_subschemeid int, p_workorderid int, p_payeetype int, p_payeeid int,
    p_invoiceid text, p_invoicefile text, p_tds numeric, p_it numeric, p_igst numeric, p_cgst numeric, p_sgst numeric,
    p_secdep numeric, p_mobileauthentication int, p_selectedulbid text, p_selectedchildid int,
    p_totalnoofrecords out int, p_lastinsertedidentity out int, p_cursor out refcursor)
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
        elsif not exists (select 1 from accountmaster a where a.accountid = p_debitaccountid) then
            v_err := 'Invalid debit account.';
        elsif coalesce(p_invoiceid, '') <> '' and coalesce(p_payeeid, 0) <> 0 and exists (
                select 1 from paymentstracking t where t.invoiceid = p_invoiceid and t.payeeid = p_payeeid and t.status <> 'Rejected') then
            v_err := 'Invoice ' || p_invoiceid || ' is already paid to this payee.';
        else
            insert into paymentstracking (debitaccountid, creditaccountid, creditaccountnumber, amount, comments, structureid, userid,
                batchid, customerid, addhoqcrditacifsc, addhoqcrditacname, addhoqcrditaccode, addhoqcrditacaddress, addhoqcrditmobile,
                addhoqcrditacemailid, debitisnotionalpoolaccount, debitmappedaccountid, creditisnotionalpoolaccount,
                creditmappedaccountid, schemeid, subschemeid, workorderid, payeetype, payeeid, invoiceid, invoicefile, tds, it,
                igst, cgst, sgst, secdep, mobileauthentication, ulbid, childid)
            values (p_debitaccountid, p_creditaccountid, p_creditaccountnumber, p_amount, p_comments, p_structureid, p_userid,
                coalesce(p_batchid, 0), p_customerid, p_addhoqcrditacifsc, p_addhoqcrditacname, p_addhoqcrditaccode,
                p_addhoqcrditacaddress, p_addhoqcrditmobile, p_addhoqcrditacemailid, p_debitisnotionalpoolaccount,
                p_debitmappedaccountid, p_creditisnotionalpoolaccount, p_creditmappedaccountid, p_schemeid, p_subschemeid,
                p_workorderid, p_payeetype, p_payeeid, p_invoiceid, p_invoicefile, coalesce(p_tds, 0), coalesce(p_it, 0),
                coalesce(p_igst, 0), coalesce(p_cgst, 0), coalesce(p_sgst, 0), coalesce(p_secdep, 0),
                coalesce(p_mobileauthentication, 0), lms_int(p_selectedulbid), p_selectedchildid)
            returning paymentstrackingid into p_lastinsertedidentity;
        end if;
    end if;

    create temporary table if not exists lms_pay_sel (id int) on commit drop;
    delete from lms_pay_sel;
    if p_action in ('ApproveReject', 'Execute') then
        insert into lms_pay_sel select t.paymentstrackingid from paymentstracking t
        where t.paymentstrackingid in (select lms_pay_ids(p_ids))
          and (p_action = 'ApproveReject' or (t.isexecuted = 0 and t.status in ('', 'Approved')));
        if p_action = 'Execute' then
            update paymentstracking t set isexecuted = 1, updatedby = p_userid, updateddate = localtimestamp
            where t.paymentstrackingid in (select id from lms_pay_sel);
        end if;
    else
        insert into lms_pay_sel select t.paymentstrackingid from paymentstracking t
        where (p_customerid is null or t.customerid = p_customerid)
          and (coalesce(p_paymentstrackingid, 0) = 0 or t.paymentstrackingid = p_paymentstrackingid)
          and (coalesce(p_filterstatus, '') = '' or t.status ilike '%' || p_filterstatus || '%')
          and (coalesce(p_filtercomments, '') = '' or t.comments ilike '%' || p_filtercomments || '%')
          and (coalesce(p_filteramount, '') = '' or t.amount::text like p_filteramount || '%');
    end if;
    select count(*) into p_totalnoofrecords from lms_pay_sel;
    open p_cursor for
        select r.*, v_err as errormsg from lms_pay_rows(p_userid) r
        where r.paymentstrackingid in (select id from lms_pay_sel)
        order by r.paymentstrackingid desc
        offset case when p_action in ('ApproveReject', 'Execute') then 0 else (v_page - 1) * v_size end
        limit case when p_action in ('ApproveReject', 'Execute') then null else v_size end;
end $$;

-- <rows><xmldata><PaymentsTrackingId/>..<Status/><RefNumber/>..<approvedRejected/><RejectionRemark/><UpdatedBy/></xmldata></rows>
create or replace function updatepaymentstracking(p_xmldata text) returns void language plpgsql as $$
begin
    update paymentstracking p
       set status = coalesce(x.status, ''), refnumber = coalesce(nullif(x.refnumber, ''), p.refnumber),
           approvedrejected = coalesce(x.approvedrejected, 0), rejectionremark = coalesce(x.rejectionremark, p.rejectionremark),
           updatedby = x.updatedby, updateddate = localtimestamp
    from xmltable('/rows/xmldata' passing xmlparse(document p_xmldata)
                  columns id int path 'PaymentsTrackingId', status text path 'Status', refnumber text path 'RefNumber',
                          approvedrejected int path 'approvedRejected', rejectionremark text path 'RejectionRemark',
                          updatedby int path 'UpdatedBy') x
    where p.paymentstrackingid = x.id;
end $$;

-- The stage a payment moves to on an approval (A) or rejection (R), without moving it.
create or replace function getnextworkflowstageforpaymentapproval(p_paymentid int, p_modulename text, p_approvereject text,
                                                                  p_cursor inout refcursor)
language plpgsql as $$
declare
    v_cust int;
    v_wait int;
    v_next int;
    v_after int;
begin
    select coalesce(w.customerid, 0), w.stagenumber into v_cust, v_wait from workflowrecordstatus w
    where w.modulename = p_modulename and w.moduleprimarykey = p_paymentid;
    v_cust := coalesce(v_cust, 0);
    v_wait := coalesce(v_wait, 0);
    if upper(p_approvereject) = 'R' then
        select s.afterrejection into v_after from lms_wf_path_stages(p_modulename, v_cust) s where s.stagenumber = v_wait;
        v_next := coalesce(v_after, 0);
    else
        select min(s.stagenumber) into v_next from lms_wf_path_stages(p_modulename, v_cust) s where s.stagenumber > v_wait;
        v_next := coalesce(v_next, 0);
    end if;
    open p_cursor for
        select (select max(s.stagenumber) from lms_wf_path_stages(p_modulename, v_cust) s) as "LastWorkflowStageNumber",
               v_next as "workFlowStageNumber",
               coalesce((select s.workflowconfigid from lms_wf_path_stages(p_modulename, v_cust) s where s.stagenumber = v_wait), 0)
                   as "workflowConfigId",
               case when v_next = 0 then case when upper(p_approvereject) = 'R' then 'Rejected' else 'Approved' end
                    else (select s.stagename from lms_wf_path_stages(p_modulename, v_cust) s where s.stagenumber = v_next) end
                   as "workFlowStageName";
end $$;

-- Moves the payment one step (the workflow's own step, kept in workflowaction/workflowrecordstatus).
create or replace function updateworkflow_afterpaymentstatuschange(p_paymentid int, p_modulename text, p_approvereject text,
                                                                   p_workflowconfigid int, p_userid int)
returns setof refcursor language plpgsql as $$
declare
    c refcursor;
    v_name text;
begin
    v_name := lms_wf_act(p_modulename, p_paymentid,
                         coalesce((select w.customerid from workflowrecordstatus w
                                   where w.modulename = p_modulename and w.moduleprimarykey = p_paymentid), 0),
                         p_userid, upper(p_approvereject));
    open c for select p_paymentid as "paymentId", v_name as "workFlowStageName";
    return next c;
end $$;

create or replace function adjustlimitpayments(p_userid text, p_pid text, p_debitcredit text, p_amount text)
returns void language plpgsql as $$
begin
    insert into paymentlimitledger (userid, paymentid, debitcredit, amount)
    values (lms_int(p_userid), p_pid::bigint, p_debitcredit, p_amount::numeric);
end $$;

-- The TDS account of the debit account's customer (an account of type TDS).
create or replace function gettdsaccountdetails(p_accountnumber text, p_cursor inout refcursor) language plpgsql as $$
begin
    open p_cursor for
        select t.accountnumber, coalesce(b.ifsccode, '') as ifsccode, t.accountname, t.accountid
        from accountmaster d join accountmaster t on t.customerid = d.customerid and t.accountid <> d.accountid
        left join branchmaster b on b.branchid = t.branchid
        where d.accountnumber = p_accountnumber and upper(coalesce(t.accounttype, '')) like '%TDS%'
        order by t.accountid limit 1;
end $$;

create or replace function getchildtdsaccountdetails(p_accountnumber text, p_childulbid int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select t.accountnumber, coalesce(b.ifsccode, '') as ifsccode, t.accountname, t.accountid
        from accountmaster t left join branchmaster b on b.branchid = t.branchid
        where upper(coalesce(t.accounttype, '')) like '%TDS%'
          and (t.ulbchildid = p_childulbid or t.customerid = (select d.customerid from accountmaster d where d.accountnumber = p_accountnumber limit 1))
        order by (t.ulbchildid = p_childulbid) desc nulls last, t.accountid limit 1;
end $$;

-- ---------------------------------------------------------------------------------------------
-- The transaction queues as PaymentsServices reads them and writes their results back
-- ---------------------------------------------------------------------------------------------
-- A reference for the bank for each row that has none yet.
create or replace function lms_pay_ref(p_id bigint) returns text language plpgsql as $$
declare
    v text;
begin
    select refno into v from transactionqueue where transactionqueueid = p_id;
    if coalesce(v, '') = '' then
        v := 'LMS' || lpad(p_id::text, 8, '0') || to_char(clock_timestamp(), 'YYMMDDHH24MISS');
        update transactionqueue set refno = v where transactionqueueid = p_id;
    end if;
    return v;
end $$;

-- The queue modules of the ULB (A & OE / IEC) payments and of the admin-expense payments (db/62_payments_ulb.sql
-- queues them as 'AOE and IEC Payments' / '... tds' and 'Monitoring and Supervision Payments').
create or replace function lms_pay_aeomodules() returns text[] language sql immutable as $$
    select array['aeoniec', 'aeoniec tds', 'aoe and iec payments', 'aoe and iec payments tds']
$$;
create or replace function lms_pay_adminmodules() returns text[] language sql immutable as $$
    select array['adminexpense', 'adminexpense tds', 'admin expense payments', 'monitoring and supervision payments',
                 'monitoring and supervision payments tds']
$$;

create or replace function lms_pay_queue(p_modules text[], p_particular text, p_id bigint, p_statuses text[])
returns table ("debitAcctNo" text, "creditAcctNo" text, "txnAmount" text, "refNo" text, "transParticular" text,
               "tranRemarks" text, "creditIfsc" text, "debitIfsc" text, "tranId" text, stanid text, "solId" text,
               "transactionMode" text, "creditAccName" text, "debitAccName" text, "timestamp" text,
               "TransactionQueueId" bigint, status text, "batchId" text, "TRANSREF" text)
language plpgsql as $$
begin
    perform lms_pay_ref(q.transactionqueueid) from transactionqueue q
    where lower(q.modulename) = any (p_modules) and (p_particular is null or q.transparticular = p_particular)
      and (p_id is null or q.transactionqueueid = p_id) and q.status = any (p_statuses);
    return query
    select q.debitacctno::text, q.creditacctno::text, q.txnamount::text, q.refno::text, q.transparticular::text,
           q.tranremarks::text, q.creditifsc::text, q.debitifsc::text, q.tranid::text, q.transactionqueueid::text,
           q.solid::text, q.transactionmode::text, q.creditaccname::text, q.debitaccname::text,
           to_char(q.createddate, 'YYYY-MM-DD"T"HH24:MI:SS'), q.transactionqueueid, q.status::text, q.batchid::text,
           coalesce(nullif(q.tranrefno, ''), q.refno)::text
    from transactionqueue q
    where lower(q.modulename) = any (p_modules) and (p_particular is null or q.transparticular = p_particular)
      and (p_id is null or q.transactionqueueid = p_id) and q.status = any (p_statuses)
    order by q.transactionqueueid;
end $$;

-- Retry: the rows not yet posted or failed; status check: the rows posted and waiting.
create or replace function gettransactionqueuebypaymnetid(p_paymenttrackingid int, p_istds int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select * from lms_pay_queue(array['payments', 'payments tds'],
        p_paymenttrackingid::text || case when p_istds = 1 then 'tds' else '' end, null, array['I', 'F', 'E']);
end $$;

create or replace function gettransactionqueuebytranid(p_transactionqueueid int, p_istds int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select * from lms_pay_queue(array['payments', 'payments tds'], null, p_transactionqueueid, array['I', 'F', 'E']);
end $$;

create or replace function gettransactionqueuestatuscheckbypaymnetid(p_paymenttrackingid int, p_istds int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select * from lms_pay_queue(array['payments', 'payments tds'],
        p_paymenttrackingid::text || case when p_istds = 1 then 'tds' else '' end, null, array['P', 'S']);
end $$;

create or replace function gettransactionqueuestatuscheckbytranid(p_transactionqueueid int, p_istds int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select * from lms_pay_queue(array['payments', 'payments tds'], null, p_transactionqueueid, array['P', 'S']);
end $$;

create or replace function getaeoniectransactionqueuebypaymentid(p_aeoandiecpaymentid int, p_istds int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select * from lms_pay_queue(lms_pay_aeomodules(),
        p_aeoandiecpaymentid::text || case when p_istds = 1 then 'tds' else '' end, null, array['I', 'F', 'E']);
end $$;

create or replace function getaeoniectransactionqueuebytransid(p_transactionqueueid int, p_istds int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select * from lms_pay_queue(lms_pay_aeomodules(), null,
        p_transactionqueueid, array['I', 'F', 'E']);
end $$;

create or replace function getaeoniectransactionqueuestatuscheckbyaeoniecpaymentid(p_aeoandiecpaymentid int, p_istds int,
                                                                                   p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select * from lms_pay_queue(lms_pay_aeomodules(),
        p_aeoandiecpaymentid::text || case when p_istds = 1 then 'tds' else '' end, null, array['P', 'S']);
end $$;

create or replace function getaeoniectransactionqueuestatuscheckbyaeoniectransid(p_transactionqueueid int, p_istds int,
                                                                                 p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select * from lms_pay_queue(lms_pay_aeomodules(), null,
        p_transactionqueueid, array['P', 'S']);
end $$;

create or replace function getadminexpensetransactionqueuebypaymnetid(p_adminexpensepaymenttrackingid int, p_istds int,
                                                                      p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select * from lms_pay_queue(lms_pay_adminmodules(),
        p_adminexpensepaymenttrackingid::text || case when p_istds = 1 then 'tds' else '' end, null, array['I', 'F', 'E']);
end $$;

create or replace function getadminexpensetransactionqueuebytransid(p_transactionqueueid int, p_istds int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select * from lms_pay_queue(lms_pay_adminmodules(), null,
        p_transactionqueueid, array['I', 'F', 'E']);
end $$;

create or replace function getadminexptransactionqueuestatuscheckbypaymnetid(p_adminexpensepaymenttrackingid int, p_istds int,
                                                                             p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select * from lms_pay_queue(lms_pay_adminmodules(),
        p_adminexpensepaymenttrackingid::text || case when p_istds = 1 then 'tds' else '' end, null, array['P', 'S']);
end $$;

create or replace function getadminexptransactionqueuestatuscheckbytransid(p_transactionqueueid int, p_istds int,
                                                                           p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select * from lms_pay_queue(lms_pay_adminmodules(), null,
        p_transactionqueueid, array['P', 'S']);
end $$;

create or replace function getadjustmenttransactionqueuestatuscheckbytransid(p_transactionqueueid int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select * from lms_pay_queue(array['adjustment', 'adjustment payments'], null, p_transactionqueueid, array['P', 'S']);
end $$;

create or replace function getretrysweepbyid(p_sweepid int, p_cursor inout refcursor) language plpgsql as $$
begin
    open p_cursor for select * from lms_pay_queue(array['account link sweep', 'account link reversesweep'], 'CLMS' || p_sweepid, null, array['I', 'F', 'E']);
end $$;

create or replace function getsweepstatuscheckbyid(p_sweepid bigint, p_cursor inout refcursor) language plpgsql as $$
begin
    open p_cursor for select * from lms_pay_queue(array['account link sweep', 'account link reversesweep'], 'CLMS' || p_sweepid, null, array['P', 'S']);
end $$;

-- Writes one posting's result: the row's status (S successful, P pending at the bank, F failed,
-- E posting error), the bank's answer and references; the payment carries the outcome. A payment
-- whose transfer turns successful uses its funds, once (see lms_ut_paid, db/82).
create or replace function lms_pay_post(p_id text, p_ftretval text, p_ftreqval text, p_status text, p_transactionstatus text,
                                        p_refno text, p_tranmode text, p_step int, p_utrno text, p_tranrefno text)
returns void language plpgsql as $$
declare
    v_code text := case p_status when 'Successful' then 'S' when 'Pending' then 'P' when 'Failed' then 'F' else 'E' end;
    v_was text := (select status from transactionqueue where transactionqueueid = p_id::bigint);
    q record;
    u record;
begin
    update transactionqueue t
       set status = v_code, poststatus = p_status, apiresponse = p_ftretval, apirequest = p_ftreqval,
           transactionstatus = p_transactionstatus, refno = coalesce(nullif(p_refno, ''), t.refno),
           transactionmode = coalesce(nullif(p_tranmode, ''), t.transactionmode), poststep = p_step,
           utrno = coalesce(nullif(p_utrno, ''), t.utrno), tranrefno = coalesce(nullif(p_tranrefno, ''), t.tranrefno),
           updateddate = localtimestamp
     where t.transactionqueueid = p_id::bigint
    returning * into q;
    if q.transactionqueueid is not null and lower(q.modulename) = 'payments' and q.transparticular ~ '^\d+$' then
        update paymentstracking set postingstatus = p_status, refnumber = q.refno, updateddate = localtimestamp
        where paymentstrackingid = q.transparticular::int;
    end if;
    -- a sweep's own row (queued as CLMS<id>) follows: P once the bank has posted it, F when it refuses it
    if q.transactionqueueid is not null and lower(q.modulename) in ('account link sweep', 'account link reversesweep')
       and p_status in ('Successful', 'Failed') then
        update sweeptracking set transactionstatus = case p_status when 'Successful' then 'P' else 'F' end, updateddate = localtimestamp
        where 'CLMS' || transactionid = q.transparticular;
    end if;
    -- a project payment uses its work order, sub-scheme, child and the project part of its ULB's newest
    -- allocation; an A & OE (configtype 1) or IEC (2) payment that part of the allocation
    if v_code = 'S' and v_was is distinct from 'S' and q.transparticular ~ '^\d+$' then
        select x.*, coalesce(t.configtype, 0) as part into u from lms_ut_paid() x
          left join aeoandiecpaymentstracking t on x.kind = 'AOEIEC' and t.aeoandiecpaymentid = x.paymentid
         where x.paymentid = q.transparticular::int
           and x.kind = case lower(q.modulename) when 'payments' then 'PROJECT' when 'aoe and iec payments' then 'AOEIEC' end;
        if found then
            update workordermaster set releasedamount = releasedamount + u.amount where workorderid = u.workorderid;
            update limitheadcomponent set utilizedamount = utilizedamount + u.amount where limitheadcomponentid = u.subschemeid;
            update ulbchildlimit set utilized = utilized + u.amount where childid = u.childid and u.part = 0;
            update ulbfundallocation
               set outstandingamount = outstandingamount - u.amount,
                   projectoutstanding = projectoutstanding - case u.part when 0 then u.amount else 0 end,
                   anoeoutstanding = anoeoutstanding - case u.part when 1 then u.amount else 0 end,
                   iecoutstanding = iecoutstanding - case u.part when 2 then u.amount else 0 end
             where id = (select max(id) from ulbfundallocation where ulbid = u.ulbid);
        end if;
    end if;
end $$;

create or replace function sp_updatetransactionqueue(p_transactionqueueid text, p_ftretval text, p_ftreqval text, p_status text,
    p_transactionstatus text, p_refno text, p_tranmode text, p_step int, p_utrno text, p_tranrefno text)
returns void language plpgsql as $$
begin
    perform lms_pay_post(p_transactionqueueid, p_ftretval, p_ftreqval, p_status, p_transactionstatus, p_refno, p_tranmode,
                         p_step, p_utrno, p_tranrefno);
end $$;

create or replace function sp_updatetransactionqueuesweep(p_transactionqueueid text, p_ftretval text, p_ftreqval text,
    p_status text, p_transactionstatus text, p_refno text, p_tranmode text, p_step int)
returns void language plpgsql as $$
begin
    perform lms_pay_post(p_transactionqueueid, p_ftretval, p_ftreqval, p_status, p_transactionstatus, p_refno, p_tranmode,
                         p_step, null, null);
end $$;

create or replace function sp_updateaeoniectransactionqueue(p_transactionqueueid text, p_ftretval text, p_ftreqval text,
    p_status text, p_transactionstatus text, p_refno text, p_tranmode text, p_step int, p_utrno text, p_tranrefno text)
returns void language plpgsql as $$
begin
    perform lms_pay_post(p_transactionqueueid, p_ftretval, p_ftreqval, p_status, p_transactionstatus, p_refno, p_tranmode,
                         p_step, p_utrno, p_tranrefno);
end $$;

create or replace function sp_updateadminexptransactionqueue(p_transactionqueueid text, p_ftretval text, p_ftreqval text,
    p_status text, p_transactionstatus text, p_refno text, p_tranmode text, p_step int, p_utrno text, p_tranrefno text)
returns void language plpgsql as $$
begin
    perform lms_pay_post(p_transactionqueueid, p_ftretval, p_ftreqval, p_status, p_transactionstatus, p_refno, p_tranmode,
                         p_step, p_utrno, p_tranrefno);
end $$;

create or replace function sp_updatereversaltransactionqueue(p_transactionqueueid text, p_ftretval text, p_ftreqval text,
    p_status text, p_transactionstatus text, p_refno text, p_tranmode text, p_step int, p_utrno text, p_tranrefno text)
returns void language plpgsql as $$
begin
    perform lms_pay_post(p_transactionqueueid, p_ftretval, p_ftreqval, p_status, p_transactionstatus, p_refno, p_tranmode,
                         p_step, p_utrno, p_tranrefno);
end $$;

-- ---------------------------------------------------------------------------------------------
-- Lookups of the payment page
-- ---------------------------------------------------------------------------------------------
create or replace function getschemelist(p_cursor inout refcursor) language plpgsql as $$
begin
    open p_cursor for select s.smschemeid as schemeid, s.smschemename as schemename from schememaster s order by s.smschemename;
end $$;

create or replace function getulbaccountdetails(p_userid int, p_cursor inout refcursor) language plpgsql as $$
begin
    open p_cursor for
        select a.accountid as "AccountId", a.accountnumber as "AccountNumber", coalesce(a.bankname, b.bankname) as "BankName",
               b.ifsccode as "IFSC", a.accountname as "ACHName"
        from usermaster u join accountmaster a on a.ulbid = u.ulbid left join branchmaster b on b.branchid = a.branchid
        where u.userid = p_userid order by a.accountid limit 1;
end $$;

create or replace function getpaymentauthtype(p_paymentstrackingid int, p_cursor inout refcursor) language plpgsql as $$
begin
    open p_cursor for select coalesce((select p.mobileauthentication from paymentstracking p
                                       where p.paymentstrackingid = p_paymentstrackingid), 0) as authtype;
end $$;

create or replace function checkduplicateinvoiceandpayee(p_inoviceid text, p_payeeid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select p.paymentstrackingid from paymentstracking p
                      where p.invoiceid = p_inoviceid and p.payeeid = p_payeeid and p.status <> 'Rejected';
end $$;

create or replace function lms_pay_accounts(p_custid int)
returns table ("AccountId" int, "AccountNumber" text, "ACHName" text, "BankName" text, "IFSC" text, "ACHMobile" text,
               "ACHEmail" text, "CustomerName" text, "IsNotionalPoolAccount" text, "MappedAccountId" int,
               currentbalance numeric, customerid int, accounttype text, solid text)
language sql stable as $$
    select a.accountid, a.accountnumber, a.accountname, coalesce(a.bankname, b.bankname)::text, b.ifsccode::text, a.mobilenumber,
           a.emailid, c.customername::text, case when a.mappedaccountid <> 0 then '1' else '0' end, a.mappedaccountid,
           a.currentbalance, a.customerid, a.accounttype::text, b.solid::text
    from accountmaster a left join branchmaster b on b.branchid = a.branchid left join customermaster c on c.custpkid = a.customerid
    where a.accountstatus = 1 and (coalesce(p_custid, 0) = 0 or a.customerid = p_custid)
    order by a.accountid
$$;

create or replace function getaccountnumberspayments(p_userid int, p_custid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select * from lms_pay_accounts(p_custid);
end $$;

-- GetCreditAcccounts adds no cursor parameter: the accounts come back as the procedure's implicit result.
drop function if exists getcraccountnumberspayments(int, int, refcursor);
create or replace function getcraccountnumberspayments(p_userid int, p_custid int) returns setof refcursor language plpgsql as $$
declare
    c refcursor;
begin
    open c for select * from lms_pay_accounts(p_custid);
    return next c;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Payees, work orders, sub-schemes and ULBs of the payment pages
-- ---------------------------------------------------------------------------------------------
-- The active payees of a type ('' or 'All': every type) that a user may pay: his customer's (a bank
-- user: every customer's), or those of a ULB's customer when a ULB is chosen.
create or replace function lms_pay_payees(p_userid text, p_payeetype text, p_ulbid text)
returns setof payeemaster language sql stable as $$
    select p.* from payeemaster p
     where p.isdelete = 0 and p.payeestatus = 1
       and (coalesce(btrim(p_payeetype), '') in ('', '0', 'All') or upper(p.payeetype) = upper(btrim(p_payeetype)))
       and (case when coalesce(lms_int(p_ulbid), 0) > 0
                 then p.customerid = coalesce((select customerid from ulbmaster where id = lms_int(p_ulbid)), p.customerid)
                 else lms_usercustomer(coalesce(lms_int(p_userid), 0)) in (0, p.customerid) end)
     order by p.payeeid
$$;

create or replace function getpayeetype(v_userid text, v_payeetype text, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select p.payeeid as "PAYEEID", p.payeename as "PAYEENAME", p.accountnumber as "ACCOUNTNUMBER", p.ifsccode as "IFSCCODE",
               p.bankname as "BANKNAME", p.mobilenumber as "MOBILENUMBER", p.emailid as "EMAILID", p.reviewstatus as "REVIEWSTATUS",
               p.jobcardnumber as "JobCardNumber"
        from lms_pay_payees(v_userid, v_payeetype, null) p;
end $$;

create or replace function getprojectpayeetype(v_userid text, v_payeetype text, v_userulbid text, v_selectedchildid text,
    v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select p.payeeid as "PAYEEID", p.payeename as "PAYEENAME", p.accountnumber as "ACCOUNTNUMBER", p.ifsccode as "IFSCCODE",
               p.bankname as "BANKNAME", p.mobilenumber as "MOBILENUMBER", p.emailid as "EMAILID", p.reviewstatus as "REVIEWSTATUS",
               p.jobcardnumber as "JobCardNumber"
        from lms_pay_payees(v_userid, v_payeetype, v_userulbid) p;
end $$;

-- The payee with this (encrypted) account number; for a project payment also the bank account
-- (accountmaster) the payment credits.
create or replace function getpayeedetailsbyaccountnumber(v_accountnumber text, v_userid text, v_payeetype text,
    v_paymenttype text, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select p.payeeid as "PAYEEID", p.payeename as "PAYEENAME", p.accountnumber as "ACCOUNTNUMBER", p.bankname as "BANKNAME",
               p.ifsccode as "IFSCCODE", p.mobilenumber as "MOBILENUMBER", p.emailid as "EMAILID", p.payeetype as "PAYEETYPE",
               p.jobcardnumber as "JOBCARDNUMBER", a.accountid as "CREDITACCOUNTID",
               coalesce(a.bankname, b.bankname, p.bankname) as "CREDITBANKNAME", coalesce(a.accountname, p.payeename) as "CREDITACHNAME",
               coalesce(a.mobilenumber, p.mobilenumber) as "CREDITACHMOBILE", coalesce(a.emailid, p.emailid) as "CREDITACHEMAILID",
               coalesce(b.ifsccode, p.ifsccode) as "CREDITIFSC"
        from lms_pay_payees(v_userid, v_payeetype, null) p
        left join lateral (select * from accountmaster x where x.accountnumber = p.accountnumber and x.accountstatus = 1
                            order by x.accountid limit 1) a on true
        left join branchmaster b on b.branchid = a.branchid
        where p.accountnumber = v_accountnumber;
end $$;

-- The open work orders of a scheme head and component for the user's (or the chosen) ULB and
-- child; type 'SHG' the orders a self-help group must share in, another type by its work type.
create or replace function getworkorderlist(v_workordertype text, v_schemeid text, v_subschemeid text, v_userid text,
    v_userulbid text, v_selectedchildid text, v_cursor inout refcursor) language plpgsql as $$
declare
    v_ulb int := coalesce(nullif(lms_int(v_userulbid), 0), lms55_userulb(lms_int(v_userid)));
begin
    open v_cursor for
        select w.workorderid as "WORKORDERID", w.workordernumber as "WORKORDERNUMBER", w.amount as "AMOUNT",
               coalesce(m.ulbname, w.ulb) as "ULBNAME", w.isshgapplicable as "ISSHGAPPLICABLE",
               case when w.isshgapplicable = 1 then round(w.amount * coalesce((select shgreserve from admin_config_master
                    where status = 1 order by adminid desc limit 1), 0) / 100, 2) else 0 end as "SHGReserve",
               w.releasedamount as "WoUtilized"
        from workordermaster w left join ulbmaster m on m.id = w.ulbid
        where w.isdelete = 0 and w.workorderstatus = 1 and w.closeworkorder = 0
          and (lms_int(v_schemeid) is null or w.schemeid = lms_int(v_schemeid))
          and (lms_int(v_subschemeid) is null or w.subschemeid = lms_int(v_subschemeid))
          and (v_ulb is null or w.ulbid = v_ulb)
          and (coalesce(lms_int(v_selectedchildid), 0) = 0 or w.ulbchildid = lms_int(v_selectedchildid))
          and (coalesce(btrim(v_workordertype), '') in ('', '0', 'All')
               or (upper(btrim(v_workordertype)) = 'SHG' and w.isshgapplicable = 1)
               or upper(w.worktype) = upper(btrim(v_workordertype)))
        order by w.workorderid;
end $$;

create or replace function getsubschemelist(p_schemeid int, p_cursor inout refcursor) language plpgsql as $$
begin
    open p_cursor for
        select c.schemeid, c.limitheadcomponentid, c.headcomponent from limitheadcomponent c
        where c.schemeid = p_schemeid and c.isdelete = 0 order by c.headcomponent;
end $$;

create or replace function getworkorderdetailsbyid(p_workorderid text, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select w.workorderid, w.worktype, w.startdate, w.enddate, w.womendays from workordermaster w
        where w.workorderid = lms_int(p_workorderid) and w.isdelete = 0;
end $$;

-- The ULBs a user may pay from.
create or replace function get_user_ulb_details(p_userid text, p_result inout refcursor) language plpgsql as $$
begin
    open p_result for
        select m.id as "ID", m.ulbname as "ULBNAME" from ulbmaster m
        where m.id in (select lms35_userulbs(lms_int(p_userid))) order by m.ulbname;
end $$;

-- The user's ULB, its (first) account and balance, the ULB's allocated and unused limits, the account's
-- status and number (PaymentULBApi reads all; PaymentsApi the first three).
create or replace function getuserulb(p_userid text, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select a.accountid as "AccountId", m.ulbname as "Ulbname", coalesce(a.currentbalance, 0) as "CurrentBalance",
               coalesce((select sum(f.amount) from ulbfundallocation f where f.ulbid = m.id), 0) as "TotalAllocatedBalance",
               lms35_unutilized(m.id) as "SanctionedAllocatedBalance",
               coalesce(a.accountstatus, 0) as "AccountStatus", a.accountnumber as "ACCOUNTNUMBER"
        from ulbmaster m
        left join lateral (select x.accountid, x.currentbalance, x.accountstatus, x.accountnumber from accountmaster x
                            where x.ulbid = m.id order by x.accountid limit 1) a on true
        where m.id = lms55_userulb(lms_int(p_userid));
end $$;

-- The chosen ULB (else the user's) for a project payment: the account of the chosen child (else
-- the ULB's), its balance, the ULB's allocated and unused limits, what the work orders of each
-- scheme head have released, and whether the account and its holding account are active.
create or replace function getuserulb_projectpayment(v_userid text, v_selectedulbid text, v_selectedchildid text,
    v_cursor inout refcursor) language plpgsql as $$
declare
    v_ulb int := coalesce(nullif(lms_int(v_selectedulbid), 0), lms55_userulb(lms_int(v_userid)));
    v_child int := coalesce(lms_int(v_selectedchildid), 0);
begin
    open v_cursor for
        with heads as (
            select w.schemeid, row_number() over (order by w.schemeid) as n, sum(w.releasedamount) as used
              from workordermaster w where w.ulbid = v_ulb and w.isdelete = 0 and w.parentid is null group by w.schemeid)
        select a.accountid as "AccountId", m.ulbname as "Ulbname", coalesce(a.currentbalance, 0) as "CurrentBalance",
               coalesce((select sum(f.amount) from ulbfundallocation f where f.ulbid = m.id), 0) as "TotalAllocatedBalance",
               lms35_unutilized(m.id) as "SanctionedAllocatedBalance",
               coalesce((select used from heads where n = 3), 0) as "schemeCUtilization",
               coalesce((select used from heads where n = 2), 0) as "schemeBUtilization",
               coalesce((select used from heads where n = 1), 0) as "schemeAUtilization",
               coalesce(a.accountstatus, 0) as "AccountStatus",
               coalesce((select h.accountstatus from accountmaster h where a.holdingaccount is not null
                          and h.accountnumber = a.holdingaccount order by h.accountid limit 1), a.accountstatus, 0) as "HoldingAccountStatus"
          from ulbmaster m
          left join lateral (select x.* from accountmaster x where x.ulbid = m.id
                              and (v_child = 0 or x.ulbchildid = v_child)
                              order by (x.ulbchildid is not null) , x.accountid limit 1) a on true
         where m.id = v_ulb;
end $$;

-- The accounts of the user's ULB; the message tells when none is mapped.
create or replace function checkaccountismapped(p_userid int, v_cursor inout refcursor, v_message out text)
language plpgsql as $$
declare
    v_ulb int := lms55_userulb(p_userid);
begin
    open v_cursor for
        select a.accountid as "AccountId", a.accountnumber as "AccountNumber", a.accountstatus as "AccountStatus"
        from accountmaster a where v_ulb is not null and a.ulbid = v_ulb order by a.accountid;
    v_message := case when v_ulb is null then 'No ULB is mapped to the user'
                      when not exists (select 1 from accountmaster a where a.ulbid = v_ulb and a.accountstatus = 1)
                      then 'No active account is mapped to the ULB'
                      else 'Account is mapped' end;
end $$;

-- ---------------------------------------------------------------------------------------------
-- The approval OTP by SMS (paymentotp): OTP and mobile number stored encrypted (clsEncr).
-- isimport: the OTP approves a payment file (the pages' OTPVerify / FromAuth), else a payment.
-- ---------------------------------------------------------------------------------------------
create table if not exists paymentotp (
    id            serial primary key,
    userid        int not null,
    mobile_no     text,                 -- encrypted, with the country code 91
    otp           text,                 -- encrypted
    paymentid     varchar(100),
    isimport      varchar(10),
    message       varchar(500),
    creation_date timestamp not null default localtimestamp
);
create index if not exists paymentotp_user_idx on paymentotp (userid, paymentid);

create or replace function lms_pay_otpmessage(p_otp text) returns text language sql immutable as $$
    select 'Your OTP for payment approval is ' || p_otp || '. It is valid for 2 minutes. Do not share it with anyone.'
$$;

create or replace function generatepaymentotp(p_userid text, p_mobilenumber text, p_msg text, p_otp text, p_paymentid text,
    v_verifyimportotp text, v_encryptotpnumber text, v_encryptmobilenumber text, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_text text := coalesce(p_msg, lms_pay_otpmessage(p_otp));
begin
    insert into paymentotp (userid, mobile_no, otp, paymentid, isimport, message)
    values (lms_int(p_userid), v_encryptmobilenumber, v_encryptotpnumber, p_paymentid, v_verifyimportotp, v_text);
    open v_cursor for select p_mobilenumber as "MOBILE_NO", v_text as "MESSAGE";
end $$;

-- Whether the signed-in approver is the user with this e-mail and mobile number, and whether an
-- OTP for this file was sent to him in the last two minutes.
create or replace function validateemailandmobileforpaymentapproval(v_email text, v_mobilenumber text, v_fromauth int,
    v_fileid text, v_cursor inout refcursor) language plpgsql as $$
declare
    v_user int := (select u.userid from usermaster u where u.email = lms_encrypt(btrim(v_email))
                     and u.mobilenumber = lms_encrypt(btrim(v_mobilenumber)) and u.isdelete = 0 order by u.userid limit 1);
begin
    open v_cursor for
        select (v_user is not null) as "UserExist", coalesce(v_user, 0) as "UserId",
               case when exists (select 1 from paymentotp o where o.userid = v_user and o.paymentid = v_fileid
                                  and o.creation_date > localtimestamp - interval '2 minutes') then 1 else 0 end as "alreadysend";
end $$;

create or replace function addpaymentotp(p_userid text, p_mobilenumber text, p_msg text, p_otp text, p_fileid text,
    v_cursor inout refcursor) language plpgsql as $$
declare
    v_id int;
begin
    insert into paymentotp (userid, mobile_no, otp, paymentid, isimport, message)
    values (lms_int(p_userid), lms_encrypt(p_mobilenumber), lms_encrypt(p_otp), p_fileid, '1',
            coalesce(p_msg, lms_pay_otpmessage(p_otp)))
    returning id into v_id;
    open v_cursor for select v_id as "Id";
end $$;

-- The last OTP sent to the user at this (encrypted) number for the payment or file; then
-- whether the payment asks for mobile authentication.
create or replace function verifypaymentotp(v_userid int, v_mobilenumber text, v_paymentid text, v_verifyimportotp text,
    v_cursor inout refcursor, v_cursor1 inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select o.otp as "OTP", o.userid as "USERID", o.mobile_no as "MOBILE_NO", o.creation_date as "CREATION_DATE",
               o.creation_date as "OTP_CREATION_DATE"
        from paymentotp o
        where o.userid = v_userid and o.mobile_no = v_mobilenumber and o.paymentid = v_paymentid
        order by o.id desc limit 1;
    open v_cursor1 for
        select p.mobileauthentication as "MobileAuthentication" from paymentstracking p
        where p.paymentstrackingid = lms_int(v_paymentid) and coalesce(v_verifyimportotp, '') not in ('1', 'true', 'True');
end $$;

-- Whether the customer of the payment approves with an OTP or a DSC.
create or replace function getauthtypeofcustomeruglms(p_paymentstrackingid int, p_type text, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select coalesce(c.isotpenabled, 0) as "ISOTPENABLED", coalesce(c.isdscenabled, 0) as "ISDSCENABLED"
        from (select 1) d
        left join paymentstracking p on p.paymentstrackingid = p_paymentstrackingid
        left join customermaster c on c.custpkid = p.customerid;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Holidays and business hours (ValidateHolidayOrclBAL), fund allocation
-- ---------------------------------------------------------------------------------------------
-- A bank holiday from datefrom to dateto, for every branch (branchid null) or one; isholidayworking
-- 1 declares the days (a 2nd/4th Saturday, say) working days.
create table if not exists holidaymaster (
    holidayid         serial primary key,
    countryid         int,
    stateid           int,
    cityid            int,
    correspondentbank varchar(200),
    bankname          varchar(200),
    branchid          int,
    branchname        varchar(200),
    branchcode        varchar(50),
    leave             varchar(50),
    holidaytype       varchar(50),
    holiday           varchar(200),
    datefrom          date not null,
    dateto            date not null,
    nodays            int not null default 1,
    isholidayworking  int not null default 0,
    status            int not null default 1,
    requesttype       int not null default 1,
    reviewstatus      int not null default 2,
    isdelete          int not null default 0,
    createdby         text,
    createddate       timestamp not null default localtimestamp,
    updatedby         text,
    updateddate       timestamp
);
create index if not exists holidaymaster_date_idx on holidaymaster (datefrom, dateto);

-- Errormsg: why no transaction may be made now (a holiday of the customer's branch, or outside the
-- business hours in force), '' when it may; IsHolidayWorking: today is declared a working day.
create or replace function validateholidayandworktime(p_customerid int, p_cursor inout refcursor) language plpgsql as $$
declare
    v_branch int := (select b.branchid from customermaster c join branchmaster b on b.branchname = c.branchname
                      where c.custpkid = p_customerid order by b.branchid limit 1);
    v_today date := current_date;
    h record;
    t record;
begin
    select x.holiday, x.isholidayworking into h from holidaymaster x
     where v_today between x.datefrom and x.dateto and x.isdelete = 0 and x.status = 1 and x.reviewstatus in (2, 5)
       and (x.branchid is null or x.branchid = v_branch)
     order by x.isholidayworking desc, x.holidayid limit 1;
    select b.bod, b.eod into t from bodeodconfigmaster b where b.status = 1 order by b.bodeodid desc limit 1;
    open p_cursor for
        select case when h.holiday is not null and h.isholidayworking = 0
                    then 'Transactions are not permitted on a bank holiday (' || h.holiday || ').'
                    when t.bod is not null and (localtime < t.bod::time or localtime > t.eod::time)
                    then 'Transations are permitted only during business hours on working days.'
                    else '' end as "Errormsg",
               coalesce(h.isholidayworking, 0) = 1 as "IsHolidayWorking";
end $$;

-- FLAG 1 with a message when no funds have been allocated to a ULB in the current financial
-- year (from 1 April), else 0 and ''.
create or replace function validatefundallocation(p_cursor inout refcursor) language plpgsql as $$
declare
    v_start date := make_date(extract(year from current_date - interval '3 months')::int, 4, 1);
begin
    open p_cursor for
        select case when x then 0 else 1 end as "FLAG",
               case when x then '' else 'Funds are not yet allocated for the financial year ' ||
                    extract(year from v_start) || '-' || right((extract(year from v_start) + 1)::text, 2) end as "MESSAGE"
        from (select exists (select 1 from ulbfundallocation f where f.allocateddate >= v_start) as x) d;
end $$;

-- =============================================================================================
-- Payment files (GetAndInsertImportFileData, GetTemplateFilePaymentData, RejectPaymentRecordSingle,
-- ApproveRejectFile): an upload of master 'Upload Payments' in importdetails (db/30_customers.sql),
-- its spreadsheet rows in tblvalidatepayments (ClsOracleDataBase.bulkInsertForUploadUsingArrBinding,
-- column names without spaces), validated into paymentstracking rows of the import, approved through
-- the workflow of module 'Upload Payments' keyed by the import id, then queued by executeBulkFile.
-- =============================================================================================
alter table if exists importdetails add column if not exists accountid int;
alter table if exists importdetails add column if not exists subschemeid int;
alter table if exists importdetails add column if not exists schemelimit numeric(20, 2);
alter table if exists importdetails add column if not exists workorderid int;
alter table if exists importdetails add column if not exists ulbid int;
alter table if exists importdetails add column if not exists childid int;
alter table if exists importdetails add column if not exists workorderlimit numeric(20, 2);
alter table if exists importdetails add column if not exists shgreserve numeric(20, 2);
alter table if exists importdetails add column if not exists isshgapplicable varchar(10);
alter table if exists importdetails add column if not exists currentbalance numeric(20, 2);
alter table if exists importdetails add column if not exists mobileauthentication int not null default 0;
alter table if exists importdetails add column if not exists rejectionremark varchar(500);
alter table paymentstracking add column if not exists importid int;

-- The payment file's import (InsertImportDataPayments of GetAndInsertImportFileData): the
-- customers' udpinsertimportdetails of nine arguments records other uploads; this one takes the
-- payment file's account, scheme, payee type, limits, work order, ULB and balance too.
create or replace function udpinsertimportdetails(v_filename text, v_importedby int, v_originalfilename text, v_mastername text,
    v_accountid text, v_schemeid text, v_subschemeid text, v_payeetype text, v_schemelimit text, v_workorderid text,
    v_ulbids text, v_childids text, v_workorderlimit text, v_shgreserve text, v_isshgapplicable text, v_currentbalance text,
    v_importid inout refcursor)
language plpgsql as $$
declare
    v_id int;
begin
    insert into importdetails (filename, originalfilename, mastername, importedby, accountid, schemeid, subschemeid, payeetype,
                               schemelimit, workorderid, ulbid, childid, workorderlimit, shgreserve, isshgapplicable, currentbalance)
    values (v_filename, v_originalfilename, v_mastername, v_importedby, lms_int(v_accountid), lms_int(v_schemeid),
            lms_int(v_subschemeid), v_payeetype, lms_pay_num(v_schemelimit), lms_int(v_workorderid),
            lms_int(v_ulbids), lms_int(v_childids), lms_pay_num(v_workorderlimit), lms_pay_num(v_shgreserve),
            v_isshgapplicable, lms_pay_num(v_currentbalance))
    returning importid into v_id;
    open v_importid for select v_id as "currentId";
end $$;
create index if not exists paymentstracking_import_idx on paymentstracking (importid);

create table if not exists tblvalidatepayments (
    id                 serial primary key,
    fileid             int not null,
    payeename          varchar(300),
    payeeaccountnumber text,              -- encrypted (the controller encrypts the column)
    ifsccode           varchar(50),
    amount             varchar(50),
    invoicenumber      varchar(100),
    comments           varchar(500),
    tds                varchar(50),
    status             int not null default 0,
    errormessage       text,
    inserteddate       timestamp not null default localtimestamp
);
create index if not exists tblvalidatepayments_file_idx on tblvalidatepayments (fileid);

create or replace function lms_pay_num(p text) returns numeric language sql immutable as $$
    select case when trim(p) ~ '^[0-9]+(\.[0-9]+)?$' then trim(p)::numeric end
$$;

-- Checks the rows of an upload; all good: one payment each (waiting in the workflow of the file),
-- and the file starts its workflow. Answers the failed rows (srno, errormessage).
create or replace function validateuploadpayments(p_userid int, p_importid int, p_errorfilename text, p_ulbid int,
                                                  p_childulbid int) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
    v_imp record;
    v_total int;
    v_failed int;
    v_sum numeric;
begin
    select * into v_imp from importdetails where importid = p_importid;
    update tblvalidatepayments t
       set errormessage = nullif(concat_ws(', ',
               case when coalesce(trim(t.payeename), '') = '' then 'Payee Name is required' end,
               case when coalesce(t.payeeaccountnumber, '') = '' then 'Payee Account Number is required'
                    when not exists (select 1 from payeemaster p where p.isdelete = 0 and p.accountnumber = t.payeeaccountnumber)
                    then 'Payee Account Number is not a payee' end,
               case when coalesce(lms_pay_num(t.amount), 0) <= 0 then 'Amount must be a number greater than zero' end,
               case when coalesce(trim(t.invoicenumber), '') <> '' and exists (
                        select 1 from paymentstracking p join payeemaster pm on pm.payeeid = p.payeeid
                        where p.invoiceid = trim(t.invoicenumber) and pm.accountnumber = t.payeeaccountnumber
                          and p.status <> 'Rejected') then 'Invoice is already paid to this payee' end), '')
     where t.fileid = p_importid;
    select count(*), count(*) filter (where errormessage is not null), coalesce(sum(lms_pay_num(amount)), 0)
      into v_total, v_failed, v_sum from tblvalidatepayments where fileid = p_importid;
    if v_failed = 0 and v_imp.schemelimit is not null and v_sum > v_imp.schemelimit then
        update tblvalidatepayments set errormessage = 'Total amount exceeds the scheme limit' where fileid = p_importid;
        v_failed := v_total;
    elsif v_failed = 0 and v_imp.currentbalance is not null and v_sum > v_imp.currentbalance then
        update tblvalidatepayments set errormessage = 'Total amount exceeds the current balance' where fileid = p_importid;
        v_failed := v_total;
    end if;
    update tblvalidatepayments set status = case when errormessage is null then 1 else 2 end where fileid = p_importid;
    if v_failed = 0 and v_total > 0 then
        insert into paymentstracking (debitaccountid, creditaccountid, creditaccountnumber, amount, comments, structureid, userid,
            customerid, addhoqcrditacifsc, addhoqcrditacname, schemeid, subschemeid, workorderid, payeetype, payeeid, invoiceid,
            tds, mobileauthentication, ulbid, childid, status, importid)
        select v_imp.accountid, null, t.payeeaccountnumber, lms_pay_num(t.amount), t.comments, 1, p_userid,
               coalesce(v_imp.customerid, lms_usercustomer(p_userid)), coalesce(nullif(upper(trim(t.ifsccode)), ''), pm.ifsccode),
               lms_encrypt(trim(t.payeename)), v_imp.schemeid, v_imp.subschemeid, v_imp.workorderid,
               lms_pay_num(v_imp.payeetype)::int, pm.payeeid, nullif(trim(t.invoicenumber), ''), coalesce(lms_pay_num(t.tds), 0),
               v_imp.mobileauthentication, coalesce(nullif(p_ulbid, 0), v_imp.ulbid), coalesce(nullif(p_childulbid, 0), v_imp.childid),
               'Pending Approval', p_importid
        from tblvalidatepayments t
        left join lateral (select p.payeeid, p.ifsccode from payeemaster p
                           where p.isdelete = 0 and p.accountnumber = t.payeeaccountnumber order by p.payeeid limit 1) pm on true
        where t.fileid = p_importid order by t.id;
        perform lms_wf_act('Upload Payments', p_importid, coalesce(v_imp.customerid, lms_usercustomer(p_userid))::int,
                           p_userid, 'I');
    end if;
    update importdetails
       set totalcount = v_total,
           failuredetail = case when v_failed > 0 then p_errorfilename else failuredetail end,
           status = case when v_failed > 0 or v_total = 0 then 'Failed' else 'Pending Approval' end,
           updatedby = p_userid, updateddate = localtimestamp
     where importid = p_importid;
    open c for
        select n as srno, errormessage
        from (select row_number() over (order by id) as n, errormessage from tblvalidatepayments where fileid = p_importid) x
        where errormessage is not null order by n;
    return next c;
end $$;

-- The payment files the user's customer uploaded (one file with p_importid), a page of them.
create or replace function udpgetimportfiledatapayments(p_userid int, p_pageno int, p_pagesize int, p_mobileauthentication int,
    p_ulbid int, p_childid int, p_importid int default 0, p_totalnoofrecords out int, p_cursor out refcursor)
language plpgsql as $$
declare
    v_cust int := lms_usercustomer(p_userid);
    v_size int := greatest(coalesce(p_pagesize, 5), 1);
begin
    create temporary table if not exists lms_pay_files (id int) on commit drop;
    delete from lms_pay_files;
    insert into lms_pay_files
    select i.importid from importdetails i
    where i.mastername = 'Upload Payments'
      and (coalesce(p_importid, 0) = 0 or i.importid = p_importid)
      and (coalesce(p_importid, 0) <> 0 or i.importedby = p_userid or coalesce(i.customerid, lms_usercustomer(i.importedby)) = v_cust)
      and (coalesce(p_ulbid, 0) = 0 or coalesce(i.ulbid, 0) in (0, p_ulbid))
      and (coalesce(p_childid, 0) = 0 or coalesce(i.childid, 0) in (0, p_childid));
    select count(*) into p_totalnoofrecords from lms_pay_files;
    open p_cursor for
        select i.importid as "ImportId", i.filename as "FileName", i.originalfilename as "OriginalFileName",
               to_char(i.importeddate, 'DD-MM-YYYY HH12:MI AM') as "ImportedDate", i.importedby as "userId",
               coalesce(lms_username(i.importedby), '') as username, coalesce(i.totalcount, 0) as "TotalCount",
               (select coalesce(sum(p.amount), 0) from paymentstracking p where p.importid = i.importid) as "TotalAmount",
               i.failuredetail as "FailureDetail", i.status as "Status", coalesce(i.customerid, 0)::text as customerid,
               lms_wf_path('Upload Payments', i.importid, coalesce(i.customerid, lms_usercustomer(i.importedby)), p_userid)
                   as actionuserids,
               0 as "workflowStageNumber", 0 as "canApproveRecord", i.mobileauthentication as "MobileAuthentication",
               coalesce(i.rejectionremark, '') as "RejectionRemark"
        from importdetails i where i.importid in (select id from lms_pay_files)
        order by i.importid desc
        offset case when coalesce(p_importid, 0) <> 0 then 0 else (greatest(coalesce(p_pageno, 1), 1) - 1) * v_size end
        limit v_size;
end $$;

-- The payments of one file, a page of them.
create or replace function gettemplatefilepaymentdata(p_userid int, p_pageno int, p_pagesize int, p_fileid int,
                                                      p_totalnoofrecords out int, p_cursor out refcursor)
language plpgsql as $$
declare
    v_size int := greatest(coalesce(p_pagesize, 5), 1);
begin
    select count(*) into p_totalnoofrecords from paymentstracking where importid = p_fileid;
    open p_cursor for
        select p.paymentstrackingid as "PaymentsTrackingId", p.paymentstrackingid as pid, p.addhoqcrditacname as "CREDITACHNAME",
               p.addhoqcrditacifsc as "CreditIFSC", p.amount as "Amount", coalesce(p.comments, '') as "Comments",
               coalesce(p.invoiceid, '') as "InvoiceId", p.tds as "TDS", p.status as "Status", p.isexecuted as "IsExecuted",
               coalesce(p.refnumber, '') as "RefNumber", p.importid as "ImportId"
        from paymentstracking p where p.importid = p_fileid
        order by p.paymentstrackingid
        offset (greatest(coalesce(p_pageno, 1), 1) - 1) * v_size limit v_size;
end $$;

-- Takes one payment out of its file before the file is approved.
create or replace function rejectpaymentrecordsingle(p_pid int) returns setof refcursor language plpgsql as $$
declare
    c refcursor;
begin
    update paymentstracking set status = 'Rejected', approvedrejected = 2, updateddate = localtimestamp
     where paymentstrackingid = p_pid and isexecuted = 0;
    open c for select paymentstrackingid as pid, status from paymentstracking where paymentstrackingid = p_pid;
    return next c;
end $$;

-- The file's stage after a step of its workflow; its payments follow once the last stage is passed.
create or replace function updateimportdetails(p_status text, p_importid int, p_approvereject text, p_mobileauthentication int,
    p_rejectionremark text, p_userid int, p_approvedstagecompleted int) returns setof refcursor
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
        update paymentstracking set status = 'Rejected', approvedrejected = 2, rejectionremark = nullif(p_rejectionremark, ''),
               updatedby = p_userid, updateddate = localtimestamp
         where importid = p_importid and status <> 'Rejected' and isexecuted = 0;
    elsif p_approvedstagecompleted = 1 then
        update paymentstracking set status = 'Approved', approvedrejected = 1, updatedby = p_userid, updateddate = localtimestamp
         where importid = p_importid and status <> 'Rejected' and isexecuted = 0;
    else
        update paymentstracking set status = p_status, updatedby = p_userid, updateddate = localtimestamp
         where importid = p_importid and status <> 'Rejected' and isexecuted = 0;
    end if;
    open c for select importid as "ImportId", status as "Status" from importdetails where importid = p_importid;
    return next c;
end $$;

-- Puts the approved payments of an approved file on the transaction queue (module 'payments').
create or replace function executebulkfile(p_importid int) returns setof refcursor language plpgsql as $$
declare
    c refcursor;
begin
    create temporary table if not exists lms_pay_bulk (id int) on commit drop;
    delete from lms_pay_bulk;
    insert into lms_pay_bulk select paymentstrackingid from paymentstracking
     where importid = p_importid and status = 'Approved' and isexecuted = 0;
    insert into transactionqueue (debitacctno, creditacctno, refno, txnamount, transparticular, tranremarks, remarks, debitifsc,
                                  creditifsc, debitaccname, creditaccname, transactionmode, batchid, status, solid, modulename)
    select d.accountnumber, p.creditaccountnumber, null, p.amount - p.tds,
           p.paymentstrackingid::text, coalesce(p.comments, ''), 'Payment file ' || p_importid, coalesce(db.ifsccode, ''),
           coalesce(p.addhoqcrditacifsc, ''), d.accountname, p.addhoqcrditacname,
           case when coalesce(p.addhoqcrditacifsc, '') = '' or p.addhoqcrditacifsc = db.ifsccode then 'FT' else 'NEFT' end,
           p_importid::text, 'I', coalesce(db.solid, ''), 'payments'
    from paymentstracking p
    left join accountmaster d on d.accountid = p.debitaccountid
    left join branchmaster db on db.branchid = d.branchid
    where p.paymentstrackingid in (select id from lms_pay_bulk);
    update paymentstracking set isexecuted = 1, updateddate = localtimestamp where paymentstrackingid in (select id from lms_pay_bulk);
    update importdetails set status = 'Executed', updateddate = localtimestamp
     where importid = p_importid and exists (select 1 from lms_pay_bulk);
    open c for select count(*)::int as "Queued" from lms_pay_bulk;
    return next c;
end $$;

-- GetXmlPath (UploadPaymentsFromService): the accounts the user's payments may use, in the stored
-- (encrypted) form that GetXmlPath compares with.
create or replace function getaccountnumberspayments(p_userid int) returns setof refcursor language plpgsql as $$
declare
    c refcursor;
begin
    open c for select "AccountId" as accountid, "AccountNumber" as accountnumber, "ACHName" as achname, "IFSC" as ifsc
               from lms_pay_accounts(nullif(lms_usercustomer(p_userid), 0));
    return next c;
end $$;

-- UploadPaymentsFromService: <UploadPayments><Rows><DebitAccountId/><CreditAccountId/><CreditAccountNumber/><Amount/>
-- <StructureId/><Comments/><CustomerId/><CreditAccountIFSC/><CreditAccountHolderName/>...</Rows></UploadPayments>, one
-- payment each (the credit account number and holder name stored encrypted); answers how many were made.
create or replace function udpuploadpayments(v_uploadpaymentsxml text, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    n int;
begin
    with x as (
        select * from xmltable('/UploadPayments/Rows' passing xmlparse(document v_uploadpaymentsxml)
            columns debitaccountid text path 'DebitAccountId', creditaccountid text path 'CreditAccountId',
                    creditaccountnumber text path 'CreditAccountNumber', amount text path 'Amount', structureid text path 'StructureId',
                    comments text path 'Comments', customerid text path 'CustomerId', ifsc text path 'CreditAccountIFSC',
                    holdername text path 'CreditAccountHolderName', holdercode text path 'CreditAccountHolderCode',
                    holderaddress text path 'CreditAccountHolderAddress', holderemail text path 'CreditAccountHolderEmailId')
    ), ins as (
        insert into paymentstracking (debitaccountid, creditaccountid, creditaccountnumber, amount, comments, structureid, userid,
            customerid, addhoqcrditacifsc, addhoqcrditacname, addhoqcrditaccode, addhoqcrditacaddress, addhoqcrditacemailid, status)
        select lms_int(debitaccountid), lms_int(creditaccountid), lms_encrypt(nullif(trim(creditaccountnumber), '')),
               lms_pay_num(amount), comments, lms_int(structureid), v_userid, lms_int(customerid),
               nullif(upper(trim(ifsc)), ''), lms_encrypt(nullif(trim(holdername), '')), nullif(holdercode, ''),
               nullif(holderaddress, ''), nullif(holderemail, ''), ''
        from x where coalesce(lms_pay_num(amount), 0) > 0
        returning paymentstrackingid
    )
    select count(*) into n from ins;
    open v_cursor for select n::text as "Message";
end $$;
