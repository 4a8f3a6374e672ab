-- Charges and interest: the charge configuration of a customer (sweep-charge master, also for
-- payments and interest), the charges that sweeps and payments earn under it, debit interest,
-- and credit interest on the accounts of a customer.

-- The transfer references of the postings (select seq_transactionid.nextval from dual).
create sequence if not exists seq_transactionid start 100000;

-- ---------------------------------------------------------------------------------------------
-- Lookups
-- ---------------------------------------------------------------------------------------------
create table if not exists sweepchargetype (
    sweepchargeid   int primary key,
    sweepchargetype varchar(100) not null
);
insert into sweepchargetype values (1, 'Flat Fee'), (2, 'Flat Range Fee'), (3, 'Percentage'),
    (4, 'Per Transaction'), (5, 'No Charges'), (6, 'Account Wise')
on conflict do nothing;

-- The frequency (kind F) and type (kind T) lists of the charge form.
create table if not exists chargetypemasterdata (
    typemasterdataid    int primary key,
    kind                char(1) not null,
    typemasterdatavalue varchar(100) not null
);
insert into chargetypemasterdata values (1, 'F', 'Daily'), (2, 'F', 'Weekly'), (3, 'F', 'Monthly'),
    (4, 'F', 'Quaterly'), (5, 'F', 'Half Yearly'), (6, 'F', 'Yearly'),
    (11, 'T', 'Per Transaction'), (12, 'T', 'Per Amount')
on conflict do nothing;

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------
-- One charge configuration of a customer: sweeps (ispayments 0) or payments (1), charge
-- (isinterest 0) or interest (1). reviewstatus 1 add pending, 2 approved, 3 rejected, 4 edit pending.
create table if not exists sweepchargemaster (
    sweepchargeid          serial primary key,
    customerid             int not null,
    chargesmethod          varchar(5) not null,   -- sweepchargetype
    rate                   varchar(50),
    frequency              int not null default 0,
    type                   int not null default 0,
    rangetype              int not null default 0,
    status                 int not null default 1,
    reviewstatus           int not null default 1,
    ispayments             int not null default 0,
    isinterest             int not null default 0,
    chargeaccountnumber    varchar(50),
    ismennualchargeallowed int not null default 0,
    isapproved             int not null default 0,
    witheffectdate         date,
    createdby              int,
    createddate            timestamp not null default localtimestamp,
    updatedby              int,
    updateddate            timestamp
);
create table if not exists sweepchargeflatrange (
    flatrangeid   serial primary key,
    sweepchargeid int not null,
    fromrange     int not null,
    torange       int not null,
    rate          varchar(50)
);
-- Account-wise configuration (method 6) and its ranges.
create table if not exists accsweepcharges (
    accsweepchargesid   serial primary key,
    sweepchargeid       int,
    accountid           int,
    creditaccountid     int,
    accountnumber       varchar(50),
    creditaccountnumber varchar(50),
    customerid          int,
    chargetype          int,
    rate                varchar(50),
    frequency           int,
    type                int,
    rangetype           int,
    chargeaccountnumber varchar(50),
    joinid              int,
    joinid2             varchar(20)
);
create table if not exists accsweepchargerange (
    accflatrangeid    serial primary key,
    accsweepchargesid int,
    fromrange         int,
    torange           int,
    rate              varchar(50)
);

-- A charge (or interest) earned by one transfer of a sweep (modulename Sweep) or a payment
-- (Payments). chargestatus 0 Uncharged, 1 Pending, 2 Charged, 3 Waiwed Off; waiveoffstatus and
-- waiveoffstatusgst 0 Not Applicable, 1 Pending, 2 Approved, 3 Rejected.
create table if not exists chargetransactions (
    chargeid            serial primary key,
    modulename          varchar(20) not null,
    isinterest          int not null default 0,
    transactionid       varchar(50) not null,
    customerid          int not null,
    sweepchargeid       int,
    chargetype          int,
    chargeaccountnumber varchar(50),
    accountnumber       varchar(50),
    fromaccount         text,
    toaccount           text,
    transbalance        numeric(20, 2),
    transcount          int not null default 1,
    charges             numeric(20, 2),
    gst                 numeric(20, 2),
    chargestatus        int not null default 0,
    waiveoffstatus      int not null default 0,
    waiveoffstatusgst   int not null default 0,
    ismennualchargeallowed int not null default 0,
    menualchargecomment text,
    sendforchargeby     int, chargedorwiwedoffby int, sendforreverseby int, reveseorrejectby int,
    sendforreversegstby int, reveseorrejectgstby int,
    creditstatus varchar(5), rejectreasondesc text, rejectreasoncode varchar(50), tranid varchar(50), refno varchar(50),
    gstcreditstatus varchar(5), gstrejectreasondesc text, gstrejectreasoncode varchar(50), gststanid varchar(50),
    reversalcreditstatus varchar(5), reversalrejectreasondesc text, reversalrejectreasoncode varchar(50),
    reversaltranid varchar(50), reversalrefno varchar(50),
    reversalcreditstatusgst varchar(5), reversalrejectreasondescgst text, reversalrejectreasoncodegst varchar(50),
    reversaltranidgst varchar(50), reversalrefnogst varchar(50),
    trandate            timestamp not null default localtimestamp,
    updateddate         timestamp,
    unique (modulename, isinterest, transactionid)
);

-- Debit interest on the sweeps of a customer with an approved sweep-interest configuration:
-- the account that received the transfer pays interest to the one that gave it.
-- intereststatus 0 Not Deducted, 1 Pending, 2 Deducted, 3 Waiwed Off.
create table if not exists debitinterest (
    interestid          serial primary key,
    transactionid       varchar(50) not null unique,
    customerid          int not null,
    interesttype        int,
    debitaccountnumber  varchar(50),
    creditaccountnumber varchar(50),
    fromaccount         text,
    toaccount           text,
    transbalance        numeric(20, 2),
    transcount          int not null default 1,
    interest            numeric(20, 2),
    intereststatus      int not null default 0,
    waiveoffstatus      int not null default 0,
    ismenuualinterestallowed int not null default 0,
    menualinterestcomment text,
    sendforinterestby int, interestorwiwedoffby int, sendforreverseby int, reveseorrejectby int,
    creditstatus varchar(5), rejectreasondesc text, rejectreasoncode varchar(50), tranid varchar(50), refno varchar(50),
    reversalcreditstatus varchar(5), reversalrejectreasondesc text, reversalrejectreasoncode varchar(50),
    reversaltranid varchar(50), reversalrefno varchar(50),
    trandate            timestamp not null default localtimestamp,
    updateddate         timestamp
);

-- Credit interest: one configuration a customer (interesttype 1 fixed amount, 0 by rate;
-- tenure 1 Monthly, 2 Quaterly, 3 Half Yearly, 4 Yearly), and one row an account and run.
-- chargestatus/reviewstatus 0 new, 1 sent for charge, 3 rejected, 4 approved and queued.
create table if not exists creditinterestconfig (
    creditinterestid serial primary key,
    customerid       int not null,
    tenure           int not null,
    interesttype     int not null default 0,
    rate             int not null default 0,
    status           int not null default 1,
    reviewstatus     int not null default 1,
    lastchargeddate  timestamp,
    createdby        int,
    createddate      timestamp not null default localtimestamp,
    updateby         int,
    updateddate      timestamp
);
create table if not exists creditinterestchargeaccountmaster (
    creditinterestchargeaccountmasterid serial primary key,
    creditinterestid int not null,
    customerid       int not null,
    accountid        int not null,
    amount           numeric(20, 2) not null default 0,
    chargestatus     int not null default 0,
    reviewstatus     int not null default 0,
    refno            varchar(50),
    lastintrestchargeddate timestamp,
    createdby        int,
    createddate      timestamp not null default localtimestamp,
    updatedby        int,
    updateddate      timestamp
);

-- ---------------------------------------------------------------------------------------------
-- Helpers
-- ---------------------------------------------------------------------------------------------
create or replace function lms_chg_statusname(p int, p_interest boolean default false) returns text
language sql immutable as $$
    select case p when 0 then case when p_interest then 'Not Deducted' else 'Uncharged' end
                  when 1 then 'Pending'
                  when 2 then case when p_interest then 'Deducted' else 'Charged' end
                  when 3 then 'Waiwed Off' end
$$;

create or replace function lms_chg_waivename(p int) returns text
language sql immutable as $$
    select case p when 0 then 'Not Applicable' when 1 then 'Pending' when 2 then 'Approved' when 3 then 'Rejected' end
$$;

-- The charge of an amount under a configuration.
create or replace function lms_chg_amount(p_sweepchargeid int, p_amount numeric) returns numeric
language sql stable as $$
    select round(case m.chargesmethod
                   when '2' then coalesce((select nullif(r.rate, '')::numeric from sweepchargeflatrange r
                                            where r.sweepchargeid = m.sweepchargeid and p_amount between r.fromrange and r.torange
                                            order by r.fromrange limit 1), 0)
                   when '3' then p_amount * coalesce(nullif(m.rate, '')::numeric, 0) / 100
                   when '5' then 0
                   else coalesce(nullif(m.rate, '')::numeric, 0) end, 2)
      from sweepchargemaster m where m.sweepchargeid = p_sweepchargeid
$$;

-- The approved configuration of a customer for a module and kind.
create or replace function lms_chg_config(p_customerid int, p_ispayments int, p_isinterest int) returns int
language sql stable as $$
    select sweepchargeid from sweepchargemaster
     where customerid = p_customerid and ispayments = p_ispayments and isinterest = p_isinterest
       and isapproved = 1 and status = 1 and coalesce(witheffectdate, current_date) <= current_date
     order by sweepchargeid desc limit 1
$$;

-- Brings the charges up to date: each successful transfer of a customer with an approved
-- configuration that has no charge yet gets one (payments: paymentstracking of db/60_payments.sql,
-- posted 'Successful'; read only once that table exists).
create or replace function lms_chg_accrue(p_module text, p_isinterest int) returns void
language plpgsql as $$
begin
    if p_module = 'Sweep' then
        insert into chargetransactions (modulename, isinterest, transactionid, customerid, sweepchargeid, chargetype,
                                        chargeaccountnumber, accountnumber, fromaccount, toaccount, transbalance,
                                        charges, gst, ismennualchargeallowed, trandate)
        select 'Sweep', p_isinterest, t.transactionid::text, l.customerid, c.cid, m.chargesmethod::int,
               m.chargeaccountnumber, lms_acl_plain(fa.accountnumber), lms_acl_plain(fa.accountname),
               lms_acl_plain(ta.accountname), t.balancetransfer, lms_chg_amount(c.cid, t.balancetransfer),
               case when p_isinterest = 1 then 0 else round(lms_chg_amount(c.cid, t.balancetransfer) * 18 / 100, 2) end,
               m.ismennualchargeallowed, t.createddate
          from sweeptracking t
          join accountlinkmaster l on l.aclinkid = t.aclinkid
          cross join lateral (select lms_chg_config(l.customerid, 0, p_isinterest) as cid) c
          join sweepchargemaster m on m.sweepchargeid = c.cid
          left join accountmaster fa on fa.accountid = t.fromaccountid
          left join accountmaster ta on ta.accountid = t.toaccountid
         where t.transactionstatus = 'P' and coalesce(t.balancetransfer, 0) > 0
           and t.createddate >= m.createddate
        on conflict do nothing;
    elsif p_module = 'Payments' and to_regclass('paymentstracking') is not null then
        execute $q$
        insert into chargetransactions (modulename, isinterest, transactionid, customerid, sweepchargeid, chargetype,
                                        chargeaccountnumber, accountnumber, fromaccount, toaccount, transbalance,
                                        charges, gst, ismennualchargeallowed, trandate)
        select 'Payments', $1, p.paymentstrackingid::text, a.customerid, c.cid, m.chargesmethod::int, m.chargeaccountnumber,
               lms_acl_plain(a.accountnumber), lms_acl_plain(a.accountname), lms_acl_plain(p.addhoqcrditacname), p.amount,
               lms_chg_amount(c.cid, p.amount),
               case when $1 = 1 then 0 else round(lms_chg_amount(c.cid, p.amount) * 18 / 100, 2) end,
               m.ismennualchargeallowed, p.createddate
          from paymentstracking p
          join accountmaster a on a.accountid = p.debitaccountid
          cross join lateral (select lms_chg_config(a.customerid, 1, $1) as cid) c
          join sweepchargemaster m on m.sweepchargeid = c.cid
         where p.postingstatus = 'Successful' and p.createddate >= m.createddate
        on conflict do nothing $q$ using p_isinterest;
    end if;
end $$;

-- The list of getSweepcharges and its three twins.
create or replace function lms_chg_list(p_module text, p_isinterest int, p_userid int, p_customername text,
    p_chargetype text, p_fromdate text, p_todate text, p_chargestatus text, p_waiveoffstatus text,
    p_waiveoffstatusgst text, p_sortvalue text, p_ids text, p_pageno int, p_pagesize int,
    out p_totalnoofrecords int, out v_cursor refcursor, out v_cursor2 refcursor)
language plpgsql as $$
declare k text := case when p_isinterest = 1 then 'interest' else 'charge' end;
begin
    perform lms_chg_accrue(p_module, p_isinterest);
    create temp table if not exists lms_chg_rows (like chargetransactions) on commit drop;
    delete from lms_chg_rows;
    insert into lms_chg_rows
    select t.* from chargetransactions t join customermaster c on c.custpkid = t.customerid
     where t.modulename = p_module and t.isinterest = p_isinterest
       and (coalesce(p_customername, '') = '' or c.customername ilike '%' || p_customername || '%')
       and (coalesce(p_chargetype, '') in ('', '0') or t.chargetype::text = p_chargetype)
       and (coalesce(p_fromdate, '') = '' or t.trandate::date >= to_date(p_fromdate, 'DD-Mon-YYYY'))
       and (coalesce(p_todate, '') = '' or t.trandate::date <= to_date(p_todate, 'DD-Mon-YYYY'))
       and (coalesce(p_chargestatus, '') = '' or t.chargestatus::text = p_chargestatus or lms_chg_statusname(t.chargestatus) = p_chargestatus)
       and (coalesce(p_waiveoffstatus, '') = '' or t.waiveoffstatus::text = p_waiveoffstatus or lms_chg_waivename(t.waiveoffstatus) = p_waiveoffstatus)
       and (coalesce(p_waiveoffstatusgst, '') = '' or t.waiveoffstatusgst::text = p_waiveoffstatusgst or lms_chg_waivename(t.waiveoffstatusgst) = p_waiveoffstatusgst)
       and (coalesce(p_ids, '') = '' or t.chargeid::text = any (string_to_array(replace(p_ids, ' ', ''), ',')));
    select count(*) into p_totalnoofrecords from lms_chg_rows;
    open v_cursor for execute format($f$
        select t.chargeid as "%1$sId", t.customerid as "customerId", c.customername as "CustomerName",
               t.chargeaccountnumber as "%1$sAccountNumber", t.accountnumber as "AccountNumber",
               t.transactionid as "transactionId", t.fromaccount as "fromAccount", t.toaccount as "toAccount",
               t.transbalance as "transBalance", t.transcount as "transCount", t.charges as "%1$ss",
               lms_chg_statusname(t.chargestatus) as "%1$sStatusName", coalesce(t.gstcreditstatus, '') as "Gst%1$sStatus",
               t.gst as "gst", lms_chg_waivename(t.waiveoffstatus) as "waiveoffstatus",
               lms_chg_waivename(t.waiveoffstatusgst) as "waiveoffstatusgst", to_char(t.trandate, 'DD-MM-YYYY HH24:MI:SS') as "tranDate",
               ty.sweepchargetype as "%1$sTypeName", t.sendforchargeby as "sendFor%1$sBy",
               t.chargedorwiwedoffby as "%1$sDOrWiwedOffBy", t.sendforreverseby as "sendForReverseBy",
               t.reveseorrejectby as "reveseOrRejectBy", t.sendforreversegstby as "sendForReverseGstBy",
               t.reveseorrejectgstby as "reveseOrRejectGstBy", t.ismennualchargeallowed as "isMenuual%1$sAllowed",
               t.menualchargecomment as "menual%1$sComment", coalesce(t.rejectreasondesc, '') as "rejectReasonDesc"
          from lms_chg_rows t join customermaster c on c.custpkid = t.customerid
          left join sweepchargetype ty on ty.sweepchargeid = t.chargetype
         order by case when $1 = 'asc' then t.chargeid end, t.chargeid desc
         limit case when coalesce($2, 0) > 0 then $2 end offset case when coalesce($2, 0) > 0 then greatest(coalesce($3, 1) - 1, 0) * $2 else 0 end
        $f$, k) using lower(coalesce(p_sortvalue, '')), p_pagesize, p_pageno;
    open v_cursor2 for
        select distinct c.customername as "CustomerName"
          from chargetransactions t join customermaster c on c.custpkid = t.customerid
         where t.modulename = p_module and t.isinterest = p_isinterest order by 1;
end $$;

-- The update of updateSweepCharges and its three twins: each row of the XML changes the fields
-- it carries (an empty element leaves the field as it is).
create or replace function lms_chg_update(p_module text, p_isinterest int, p_xml text) returns void
language plpgsql as $$
declare k text := case when p_isinterest = 1 then 'Interest' else 'Charge' end; r xml;
begin
    foreach r in array xpath('/rows/xmldata', p_xml::xml) loop
        update chargetransactions t set
            chargestatus = coalesce(lms_int(lms_chg_x(r, k || 'Status')), chargestatus),
            waiveoffstatus = coalesce(lms_int(lms_chg_x(r, 'waiveOffStatus')), waiveoffstatus),
            waiveoffstatusgst = coalesce(lms_int(lms_chg_x(r, 'waiveOffStatusGst')), waiveoffstatusgst),
            sendforchargeby = coalesce(lms_int(lms_chg_x(r, 'sendFor' || k || 'By')), sendforchargeby),
            chargedorwiwedoffby = case when lms_int(lms_chg_x(r, k || 'Status')) is not null
                                       then lms_int(lms_chg_x(r, k || 'dOrWiwedOffBy')) else chargedorwiwedoffby end,
            charges = coalesce(nullif(lms_chg_x(r, k || 's'), '')::numeric, charges),
            gst = coalesce(nullif(lms_chg_x(r, 'gst'), '')::numeric, gst),
            creditstatus = coalesce(nullif(lms_chg_x(r, 'creditStatus'), ''), creditstatus),
            rejectreasondesc = coalesce(nullif(lms_chg_x(r, 'rejectReasonDesc'), ''), rejectreasondesc),
            rejectreasoncode = coalesce(nullif(lms_chg_x(r, 'rejectReasonCode'), ''), rejectreasoncode),
            tranid = coalesce(nullif(lms_chg_x(r, 'tranId'), ''), tranid),
            refno = coalesce(nullif(lms_chg_x(r, 'refNo'), ''), refno),
            gstcreditstatus = coalesce(nullif(lms_chg_x(r, 'gstCreditStatus'), ''), gstcreditstatus),
            gstrejectreasondesc = coalesce(nullif(lms_chg_x(r, 'gstRejectReasonDesc'), ''), gstrejectreasondesc),
            gstrejectreasoncode = coalesce(nullif(lms_chg_x(r, 'gstRejectReasonCode'), ''), gstrejectreasoncode),
            gststanid = coalesce(nullif(lms_chg_x(r, 'gstStanId'), ''), gststanid),
            sendforreverseby = coalesce(lms_int(lms_chg_x(r, 'sendForReverseBy')), sendforreverseby),
            reveseorrejectby = case when lms_int(lms_chg_x(r, 'waiveOffStatus')) is not null
                                    then lms_int(lms_chg_x(r, 'reveseOrRejectBy')) else reveseorrejectby end,
            reversalcreditstatus = coalesce(nullif(lms_chg_x(r, 'reversalCreditStatus'), ''), reversalcreditstatus),
            reversalrejectreasondesc = coalesce(nullif(lms_chg_x(r, 'reversalRejectReasonDesc'), ''), reversalrejectreasondesc),
            reversalrejectreasoncode = coalesce(nullif(lms_chg_x(r, 'reversalRejectReasonCode'), ''), reversalrejectreasoncode),
            reversaltranid = coalesce(nullif(lms_chg_x(r, 'reversalTranId'), ''), reversaltranid),
            reversalrefno = coalesce(nullif(lms_chg_x(r, 'reversalRefNo'), ''), reversalrefno),
            sendforreversegstby = coalesce(lms_int(lms_chg_x(r, 'sendForReverseGstBy')), sendforreversegstby),
            reveseorrejectgstby = case when lms_int(lms_chg_x(r, 'waiveOffStatusGst')) is not null
                                       then lms_int(lms_chg_x(r, 'reveseOrRejectGstBy')) else reveseorrejectgstby end,
            reversalcreditstatusgst = coalesce(nullif(lms_chg_x(r, 'reversalCreditStatusGst'), ''), reversalcreditstatusgst),
            reversalrejectreasondescgst = coalesce(nullif(lms_chg_x(r, 'reversalRejectReasonDescGst'), ''), reversalrejectreasondescgst),
            reversalrejectreasoncodegst = coalesce(nullif(lms_chg_x(r, 'reversalRejectReasonCodeGst'), ''), reversalrejectreasoncodegst),
            reversaltranidgst = coalesce(nullif(lms_chg_x(r, 'reversalTranIdGst'), ''), reversaltranidgst),
            reversalrefnogst = coalesce(nullif(lms_chg_x(r, 'reversalRefNoGst'), ''), reversalrefnogst),
            menualchargecomment = coalesce(nullif(lms_chg_x(r, 'menual' || k || 'Comment'), ''), menualchargecomment),
            updateddate = localtimestamp
         where t.modulename = p_module and t.isinterest = p_isinterest
           and t.chargeid = lms_int(lms_chg_x(r, k || 'Id'));
    end loop;
end $$;

create or replace function lms_chg_x(r xml, p_name text) returns text
language sql immutable as $$
    select (xpath('/xmldata/' || p_name || '/text()', r))[1]::text
$$;

-- ---------------------------------------------------------------------------------------------
-- Payment and sweep charges (PaymentChargeOracBal, SweepChargeOracBal)
-- ---------------------------------------------------------------------------------------------
create or replace function getsweepcharges(p_userid int, p_customername text, p_chargetype text, p_fromdate text,
    p_todate text, p_chargestatus text, p_waiveoffstatus text, p_waiveoffstatusgst text, p_sortvalue text,
    p_ids text, p_pageno int, p_pagesize int, out p_totalnoofrecords int, out v_cursor refcursor, out v_cursor2 refcursor)
language sql as $$ select * from lms_chg_list('Sweep', 0, $1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12) $$;
create or replace function getsweepinterests(p_userid int, p_customername text, p_chargetype text, p_fromdate text,
    p_todate text, p_chargestatus text, p_waiveoffstatus text, p_waiveoffstatusgst text, p_sortvalue text,
    p_ids text, p_pageno int, p_pagesize int, out p_totalnoofrecords int, out v_cursor refcursor, out v_cursor2 refcursor)
language sql as $$ select * from lms_chg_list('Sweep', 1, $1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12) $$;
create or replace function getpaymentscharges(p_userid int, p_customername text, p_chargetype text, p_fromdate text,
    p_todate text, p_chargestatus text, p_waiveoffstatus text, p_waiveoffstatusgst text, p_sortvalue text,
    p_ids text, p_pageno int, p_pagesize int, out p_totalnoofrecords int, out v_cursor refcursor, out v_cursor2 refcursor)
language sql as $$ select * from lms_chg_list('Payments', 0, $1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12) $$;
create or replace function getpaymentsinterests(p_userid int, p_customername text, p_chargetype text, p_fromdate text,
    p_todate text, p_chargestatus text, p_waiveoffstatus text, p_waiveoffstatusgst text, p_sortvalue text,
    p_ids text, p_pageno int, p_pagesize int, out p_totalnoofrecords int, out v_cursor refcursor, out v_cursor2 refcursor)
language sql as $$ select * from lms_chg_list('Payments', 1, $1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12) $$;

create or replace function updatesweepcharges(p_xmldata text) returns void
language sql as $$ select lms_chg_update('Sweep', 0, p_xmldata) $$;
create or replace function updatesweepinterests(p_xmldata text) returns void
language sql as $$ select lms_chg_update('Sweep', 1, p_xmldata) $$;
create or replace function updatepaymentscharges(p_xmldata text) returns void
language sql as $$ select lms_chg_update('Payments', 0, p_xmldata) $$;
create or replace function updatepaymentsinterests(p_xmldata text) returns void
language sql as $$ select lms_chg_update('Payments', 1, p_xmldata) $$;

-- The customers that have a sweep-charge configuration, with its method.
create or replace function getcustomerlistforsweepcharges(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select c.custpkid::text as "CustPkId", c.customername as "CustomerName", ty.sweepchargetype as "ChargeType"
          from sweepchargemaster m join customermaster c on c.custpkid = m.customerid
          left join sweepchargetype ty on ty.sweepchargeid::text = m.chargesmethod
         where m.ispayments = 0 and m.isinterest = 0 and m.status = 1
         order by c.customername;
end $$;

-- The amounts that the sweeps of a customer moved, by sweep method and weekday (type 1 this
-- week, 2 this month, else all).
create or replace function udpgetsweeptransgraphdata(p_customerid int, p_type int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select coalesce(t.sweepmethod, '') as "SweepMethod", trim(to_char(t.createddate, 'Day')) as "WDays",
               extract(isodow from t.createddate)::int as "DayOrder", sum(t.balancetransfer)::float8 as "BalanceTransfer"
          from sweeptracking t join accountlinkmaster l on l.aclinkid = t.aclinkid
         where l.customerid = p_customerid and t.transactionstatus = 'P'
           and (p_type not in (1, 2) or t.createddate >= date_trunc(case p_type when 1 then 'week' else 'month' end, localtimestamp))
         group by 1, 2, 3 order by 3, 1;
end $$;

-- The TTUM lines of today's sweep charges: the charge account debited with charge and GST, the
-- charges and GST accounts credited.
create or replace function udpgetsweepchargedxlsdata(v_userid int, v_date text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select * from (
            select t.chargeaccountnumber as "AccountNumber", 'INR' as "CurrencyCodeOfAccountNumber", 'LMS' as "ServiceOutLet",
                   'D' as "PartTranType", (t.charges + t.gst)::text as "TransactionAmount", 'LMS' || t.chargeid as "TransactionParticular",
                   'Sweep Charges' as "Remarks", t.trandate as createddate, t.chargeid, 1 as n
              from chargetransactions t
             where t.modulename = 'Sweep' and t.isinterest = 0 and t.chargestatus = 2 and t.updateddate::date = v_date::date
            union all
            select '0000000000', 'INR', 'LMS', 'C', t.charges::text, 'LMS' || t.chargeid, 'Sweep Charges', t.trandate, t.chargeid, 2
              from chargetransactions t
             where t.modulename = 'Sweep' and t.isinterest = 0 and t.chargestatus = 2 and t.updateddate::date = v_date::date
            union all
            select '0000000000', 'INR', 'LMS', 'C', t.gst::text, 'LMS' || t.chargeid, 'GST on Sweep Charges', t.trandate, t.chargeid, 3
              from chargetransactions t
             where t.modulename = 'Sweep' and t.isinterest = 0 and t.chargestatus = 2 and t.updateddate::date = v_date::date
        ) x order by chargeid, n;
end $$;

-- Configurations whose with-effect date has come: take effect.
create or replace function udpapplysweepchargesonwitheffectdate(v_cursor inout refcursor default null)
language plpgsql as $$
begin
    update sweepchargemaster set isapproved = 1
     where reviewstatus = 2 and isapproved = 0 and witheffectdate <= current_date;
    open v_cursor for select 1 as "Done";
end $$;

-- ---------------------------------------------------------------------------------------------
-- The charge master (SweepChargesMasterOrclBAL, SweepChsrgesMasterApiController)
-- ---------------------------------------------------------------------------------------------
create or replace function udpgetchagetypedata(out v_cursor refcursor)
language plpgsql as $$
begin
    open v_cursor for select sweepchargeid as "SweepChargeId", sweepchargetype as "SweepChargeType"
                        from sweepchargetype order by sweepchargeid;
end $$;

create or replace function udpgetfrequencyandtype(v_cursor inout refcursor, out v_cursor2 refcursor)
language plpgsql as $$
begin
    open v_cursor for select typemasterdataid as "TypeMasterDataId", typemasterdatavalue as "TypeMasterDataValue"
                        from chargetypemasterdata where kind = 'F' order by 1;
    open v_cursor2 for select typemasterdataid as "TypeMasterDataId", typemasterdatavalue as "TypeMasterDataValue"
                         from chargetypemasterdata where kind = 'T' order by 1;
end $$;

create or replace function lms_chg_requesttype(p_reviewstatus int) returns text
language sql immutable as $$
    select case when p_reviewstatus in (4, 5, 6) then 'Edit' else 'Add' end
$$;

-- A configuration, by its id or else by customer, module and kind; one row a range for method 2.
create or replace function udpgetchargetypebyid(v_chargetypeid int, v_customerid int, v_ispayemnts int, v_isinterest int,
    v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select m.sweepchargeid as "SweepChargeId", m.customerid as "CustomerId", m.chargesmethod as "ChargesMethod",
               m.frequency as "Frequency", m.type as "Type", m.rangetype as "rangetype", m.status::text as "status",
               lms_chg_requesttype(m.reviewstatus) as "RequestType", m.reviewstatus as "reviewstatus",
               coalesce(m.createdby, 0) as "createdby", coalesce(m.updatedby, 0) as "updatedby",
               r.fromrange as "FromRange", r.torange as "ToRange", coalesce(r.rate, m.rate) as "Rate",
               m.chargeaccountnumber as "ChargeAccountNumber", m.ismennualchargeallowed as "IsMennualChargeAllowed",
               m.isapproved as "isapproved", to_char(m.witheffectdate, 'YYYY-MM-DD') as "witheffectdate"
          from sweepchargemaster m left join sweepchargeflatrange r on r.sweepchargeid = m.sweepchargeid
         where (coalesce(v_chargetypeid, 0) > 0 and m.sweepchargeid = v_chargetypeid)
            or (coalesce(v_chargetypeid, 0) <= 0 and m.customerid = v_customerid
                and m.ispayments = coalesce(v_ispayemnts, 0) and m.isinterest = coalesce(v_isinterest, 0))
         order by m.sweepchargeid desc, r.fromrange;
end $$;

create or replace function udpgeteditedsweepchargemasterbyid(v_chargetypeid int, v_customerid int, v_ispayments int,
    v_isinterest int, v_cursor inout refcursor)
language plpgsql as $$
begin
    select x.v_cursor into v_cursor from udpgetchargetypebyid(v_chargetypeid, v_customerid, v_ispayments, v_isinterest, v_cursor) x;
end $$;

-- Saves a configuration: a new one (id 0) unless the customer has one for the module and kind.
create or replace function udpaddsweepchargesdetails(v_sweepchargesid int, v_customerid int, v_chargetype text,
    v_rate text, v_xmlflatrange text, v_frequency int, v_type int, v_userid int, v_rangetype int, v_status int,
    v_reviewstatus int, v_ispayments int, v_isinterest int, v_chargeaccountnumber text,
    v_ismennualchargeallowed int, v_cursor inout refcursor)
language plpgsql as $$
declare v_id int := coalesce(v_sweepchargesid, 0); r xml;
begin
    if v_id <= 0 then
        if exists (select 1 from sweepchargemaster where customerid = v_customerid
                      and ispayments = coalesce(v_ispayments, 0) and isinterest = coalesce(v_isinterest, 0)) then
            open v_cursor for select 0 as "CurrID", 'Charges are already configured for this customer.' as "Message";
            return;
        end if;
        insert into sweepchargemaster (customerid, chargesmethod, rate, frequency, type, rangetype, status, reviewstatus,
                                       ispayments, isinterest, chargeaccountnumber, ismennualchargeallowed,
                                       isapproved, witheffectdate, createdby)
        values (v_customerid, v_chargetype, v_rate, coalesce(v_frequency, 0), coalesce(v_type, 0), coalesce(v_rangetype, 0),
                coalesce(v_status, 1), coalesce(nullif(v_reviewstatus, 0), 1), coalesce(v_ispayments, 0),
                coalesce(v_isinterest, 0), v_chargeaccountnumber, coalesce(v_ismennualchargeallowed, 0),
                case when v_reviewstatus = 2 then 1 else 0 end, current_date, v_userid)
        returning sweepchargeid into v_id;
    else
        update sweepchargemaster set chargesmethod = v_chargetype, rate = v_rate, frequency = coalesce(v_frequency, 0),
               type = coalesce(v_type, 0), rangetype = coalesce(v_rangetype, 0), status = coalesce(v_status, status),
               reviewstatus = coalesce(nullif(v_reviewstatus, 0), reviewstatus),
               isapproved = case when v_reviewstatus = 2 then 1 else isapproved end,
               chargeaccountnumber = v_chargeaccountnumber, ismennualchargeallowed = coalesce(v_ismennualchargeallowed, 0),
               updatedby = v_userid, updateddate = localtimestamp
         where sweepchargeid = v_id;
        if not found then
            open v_cursor for select 0 as "CurrID", 'No such charge configuration.' as "Message";
            return;
        end if;
    end if;
    -- the account-wise rows of a new configuration were written before it had an id
    update accsweepcharges set sweepchargeid = v_id where sweepchargeid = 0 and customerid = v_customerid;
    if coalesce(v_xmlflatrange, '') <> '' then
        delete from sweepchargeflatrange where sweepchargeid = v_id;
        foreach r in array xpath('/FlatRange/Rows', v_xmlflatrange::xml) loop
            insert into sweepchargeflatrange (sweepchargeid, fromrange, torange, rate)
            values (v_id, ((xpath('/Rows/FromRange/text()', r))[1]::text)::int, ((xpath('/Rows/ToRange/text()', r))[1]::text)::int,
                    (xpath('/Rows/Total/text()', r))[1]::text);
        end loop;
    end if;
    open v_cursor for select v_id as "CurrID",
        case when coalesce(v_sweepchargesid, 0) <= 0 then 'Record Saved Successfully.' else 'Record Updated Successfully.' end as "Message";
end $$;

-- The review status of a configuration.
create or replace function getpaymentschargesreviewstatus(p_id int, p_ispayments int, p_isinterest int, out v_cursor refcursor)
language plpgsql as $$
begin
    open v_cursor for select reviewstatus::text as "ReviewStatus" from sweepchargemaster
                       where sweepchargeid = p_id and ispayments = coalesce(p_ispayments, 0) and isinterest = coalesce(p_isinterest, 0);
end $$;

create or replace function getcreatednupateddateofsweepmaster(v_branchid int, v_cursor inout refcursor, v_cursor1 inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select u.firstname as "FirstName", u.lastname as "LastName", m.createddate as "CreatedDate"
          from sweepchargemaster m join usermaster u on u.userid = m.createdby where m.sweepchargeid = v_branchid;
    open v_cursor1 for
        select u.firstname as "FirstName", u.lastname as "LastName", m.updateddate as "UpdatedDate"
          from sweepchargemaster m join usermaster u on u.userid = m.updatedby
         where m.sweepchargeid = v_branchid and m.updateddate is not null;
end $$;

-- Account-wise rows (method 6): each batch replaces the rows of its save (joinid2) for the accounts it names.
create or replace function insertforaccountwiserange(v_sweepchargesid int, v_xmlaccountwise text, v_xmlaccountwiserange text,
    out v_cursor refcursor)
language plpgsql as $$
declare r xml; v_id int; v_join int; v_join2 text;
begin
    foreach r in array xpath('/accList/Rows', v_xmlaccountwise::xml) loop
        v_join := lms_int((xpath('/Rows/JoinId/text()', r))[1]::text);
        v_join2 := (xpath('/Rows/joinid2/text()', r))[1]::text;
        delete from accsweepchargerange where accsweepchargesid in
            (select accsweepchargesid from accsweepcharges where sweepchargeid = v_sweepchargesid
                and accountid = lms_int((xpath('/Rows/AccountId/text()', r))[1]::text) and coalesce(joinid2, '') <> v_join2);
        delete from accsweepcharges where sweepchargeid = v_sweepchargesid
           and accountid = lms_int((xpath('/Rows/AccountId/text()', r))[1]::text) and coalesce(joinid2, '') <> v_join2;
        insert into accsweepcharges (sweepchargeid, accountid, creditaccountid, accountnumber, creditaccountnumber, customerid,
                                     chargetype, rate, frequency, type, rangetype, chargeaccountnumber, joinid, joinid2)
        values (v_sweepchargesid, lms_int((xpath('/Rows/AccountId/text()', r))[1]::text),
                lms_int((xpath('/Rows/CreditAccountId/text()', r))[1]::text),
                (xpath('/Rows/AccountNumber/text()', r))[1]::text, (xpath('/Rows/CreditAccountNumber/text()', r))[1]::text,
                lms_int((xpath('/Rows/CustomerId/text()', r))[1]::text), lms_int((xpath('/Rows/ChargeType/text()', r))[1]::text),
                (xpath('/Rows/Rate/text()', r))[1]::text, lms_int((xpath('/Rows/Frequency/text()', r))[1]::text),
                lms_int((xpath('/Rows/Type/text()', r))[1]::text), lms_int((xpath('/Rows/RangeType/text()', r))[1]::text),
                (xpath('/Rows/ChargeAccountNumber/text()', r))[1]::text, v_join, v_join2)
        returning accsweepchargesid into v_id;
        insert into accsweepchargerange (accsweepchargesid, fromrange, torange, rate)
        select v_id, lms_int((xpath('/Rows/FromRange/text()', x))[1]::text), lms_int((xpath('/Rows/ToRange/text()', x))[1]::text),
               (xpath('/Rows/Rate/text()', x))[1]::text
          from unnest(xpath('/accList/Rows', v_xmlaccountwiserange::xml)) x
         where lms_int((xpath('/Rows/JoinId/text()', x))[1]::text) = v_join
           and (xpath('/Rows/joinid2/text()', x))[1]::text = v_join2;
    end loop;
    open v_cursor for select v_sweepchargesid as "SweepChargeId";
end $$;

-- The account-wise configuration of a customer: every account of the customer, with its saved
-- rows when there are any.
create or replace function getaccountwisesweepchargesconfig(p_customerid int, p_sweepchargeid int, out v_cursor refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select s.accsweepchargesid as "AccSweepChargesId", coalesce(s.sweepchargeid, p_sweepchargeid) as "SweepChargeId",
               a.accountid as "AccountId", a.customerid as "CustomerId", lms_acl_plain(a.accountnumber) as "AccountNumber",
               s.chargeaccountnumber as "ChargeAccountNumber", s.chargetype as "ChargeType", s.rate as "Rate",
               s.frequency as "Frequency", s.type as "Type", s.rangetype as "RangeType",
               s.creditaccountid as "CreditAccountId", s.creditaccountnumber as "CreditAccountNumber"
          from accountmaster a
          left join accsweepcharges s on s.accountid = a.accountid and s.sweepchargeid = p_sweepchargeid
         where a.customerid = p_customerid
         order by a.accountid, s.creditaccountid nulls first;
end $$;

create or replace function getaccountwisesweepchargesrange(p_customerid int, p_sweepchargeid int, out v_cursor refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select r.accflatrangeid as "AccFlatRangeId", r.accsweepchargesid as "AccSweepChargesId", r.fromrange as "FromRange",
               r.torange as "ToRange", r.rate as "Rate"
          from accsweepchargerange r join accsweepcharges s on s.accsweepchargesid = r.accsweepchargesid
         where s.customerid = p_customerid and s.sweepchargeid = p_sweepchargeid
         order by r.accsweepchargesid, r.fromrange;
end $$;

-- The edited account-wise rows are the saved ones: an edit replaces them in place.
create or replace function getaccountwisesweepchargesconfigedited(p_customerid int, p_sweepchargeid int, out v_cursor refcursor)
language plpgsql as $$
begin
    select x.v_cursor into v_cursor from getaccountwisesweepchargesconfig(p_customerid, p_sweepchargeid) x;
end $$;

create or replace function getaccountwisesweepchargesrangeedited(p_customerid int, p_sweepchargeid int, out v_cursor refcursor)
language plpgsql as $$
begin
    select x.v_cursor into v_cursor from getaccountwisesweepchargesrange(p_customerid, p_sweepchargeid) x;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Debit interest (DebitInterestOracBal)
-- ---------------------------------------------------------------------------------------------
create or replace function lms_chg_accrue_debitinterest() returns void
language plpgsql as $$
begin
    insert into debitinterest (transactionid, customerid, interesttype, debitaccountnumber, creditaccountnumber, fromaccount,
                               toaccount, transbalance, interest, ismenuualinterestallowed, trandate)
    select t.transactionid::text, l.customerid, m.chargesmethod::int, lms_acl_plain(fa.accountnumber),
           lms_acl_plain(ta.accountnumber), lms_acl_plain(fa.accountname), lms_acl_plain(ta.accountname),
           t.balancetransfer, lms_chg_amount(c.cid, t.balancetransfer), m.ismennualchargeallowed, t.createddate
      from sweeptracking t
      join accountlinkmaster l on l.aclinkid = t.aclinkid
      cross join lateral (select lms_chg_config(l.customerid, 0, 1) as cid) c
      join sweepchargemaster m on m.sweepchargeid = c.cid
      join accountmaster fa on fa.accountid = t.fromaccountid
      join accountmaster ta on ta.accountid = t.toaccountid
     where t.transactionstatus = 'P' and coalesce(t.balancetransfer, 0) > 0 and t.createddate >= m.createddate
    on conflict do nothing;
end $$;

create or replace function getdebitinterest(p_userid int, p_customername text, p_interesttype text, p_fromdate text,
    p_todate text, p_intereststatus text, p_waiveoffstatus text, p_sortvalue text, p_ids text, p_pageno int,
    p_pagesize int, out p_totalnoofrecords int, out v_cursor refcursor, out v_cursor2 refcursor)
language plpgsql as $$
begin
    perform lms_chg_accrue_debitinterest();
    create temp table if not exists lms_chg_dirows (like debitinterest) on commit drop;
    delete from lms_chg_dirows;
    insert into lms_chg_dirows
    select t.* from debitinterest t join customermaster c on c.custpkid = t.customerid
     where (coalesce(p_customername, '') = '' or c.customername ilike '%' || p_customername || '%')
       and (coalesce(p_interesttype, '') in ('', '0') or t.interesttype::text = p_interesttype)
       and (coalesce(p_fromdate, '') = '' or t.trandate::date >= to_date(p_fromdate, 'DD-Mon-YYYY'))
       and (coalesce(p_todate, '') = '' or t.trandate::date <= to_date(p_todate, 'DD-Mon-YYYY'))
       and (coalesce(p_intereststatus, '') = '' or t.intereststatus::text = p_intereststatus or lms_chg_statusname(t.intereststatus, true) = p_intereststatus)
       and (coalesce(p_waiveoffstatus, '') = '' or t.waiveoffstatus::text = p_waiveoffstatus or lms_chg_waivename(t.waiveoffstatus) = p_waiveoffstatus)
       and (coalesce(p_ids, '') = '' or t.interestid::text = any (string_to_array(replace(p_ids, ' ', ''), ',')));
    select count(*) into p_totalnoofrecords from lms_chg_dirows;
    open v_cursor for
        select t.interestid as "InterestId", t.customerid as "customerId", c.customername as "CustomerName",
               t.debitaccountnumber as "DebitAccountNumber", t.creditaccountnumber as "CreditAccountNumber",
               t.transactionid as "transactionId", t.fromaccount as "fromAccount", t.toaccount as "toAccount",
               t.transbalance as "transBalance", t.transcount as "transCount", t.interest as "Interest",
               lms_chg_statusname(t.intereststatus, true) as "InterestStatusName", lms_chg_waivename(t.waiveoffstatus) as "waiveoffstatus",
               to_char(t.trandate, 'DD-MM-YYYY HH24:MI:SS') as "tranDate", ty.sweepchargetype as "InterestTypeName",
               t.sendforinterestby as "sendForInterestBy", t.interestorwiwedoffby as "InterestOrWiwedOffBy",
               t.sendforreverseby as "sendForReverseBy", t.reveseorrejectby as "reveseOrRejectBy",
               t.ismenuualinterestallowed as "isMenuualInterestAllowed", t.menualinterestcomment as "menualInterestComment",
               coalesce(t.rejectreasondesc, '') as "rejectReasonDesc"
          from lms_chg_dirows t join customermaster c on c.custpkid = t.customerid
          left join sweepchargetype ty on ty.sweepchargeid = t.interesttype
         order by case when lower(coalesce(p_sortvalue, '')) = 'asc' then t.interestid end, t.interestid desc
         limit case when coalesce(p_pagesize, 0) > 0 then p_pagesize end
        offset case when coalesce(p_pagesize, 0) > 0 then greatest(coalesce(p_pageno, 1) - 1, 0) * p_pagesize else 0 end;
    open v_cursor2 for
        select distinct c.customername as "CustomerName" from debitinterest t join customermaster c on c.custpkid = t.customerid order by 1;
end $$;

create or replace function updatedebitinterest(p_xmldata text) returns void
language plpgsql as $$
declare r xml;
begin
    foreach r in array xpath('/rows/xmldata', p_xmldata::xml) loop
        update debitinterest set
            intereststatus = coalesce(lms_int(lms_chg_x(r, 'InterestStatus')), intereststatus),
            waiveoffstatus = coalesce(lms_int(lms_chg_x(r, 'waiveOffStatus')), waiveoffstatus),
            sendforinterestby = coalesce(lms_int(lms_chg_x(r, 'sendForInterestBy')), sendforinterestby),
            interestorwiwedoffby = case when lms_int(lms_chg_x(r, 'InterestStatus')) is not null
                                        then lms_int(lms_chg_x(r, 'InterestOrWiwedOffBy')) else interestorwiwedoffby end,
            interest = coalesce(nullif(lms_chg_x(r, 'interest'), '')::numeric, interest),
            creditstatus = coalesce(nullif(lms_chg_x(r, 'creditStatus'), ''), creditstatus),
            rejectreasondesc = coalesce(nullif(lms_chg_x(r, 'rejectReasonDesc'), ''), rejectreasondesc),
            rejectreasoncode = coalesce(nullif(lms_chg_x(r, 'rejectReasonCode'), ''), rejectreasoncode),
            tranid = coalesce(nullif(lms_chg_x(r, 'tranId'), ''), tranid),
            refno = coalesce(nullif(lms_chg_x(r, 'refNo'), ''), refno),
            sendforreverseby = coalesce(lms_int(lms_chg_x(r, 'sendForReverseBy')), sendforreverseby),
            reveseorrejectby = case when lms_int(lms_chg_x(r, 'waiveOffStatus')) is not null
                                    then lms_int(lms_chg_x(r, 'reveseOrRejectBy')) else reveseorrejectby end,
            reversalcreditstatus = coalesce(nullif(lms_chg_x(r, 'reversalCreditStatus'), ''), reversalcreditstatus),
            reversalrejectreasondesc = coalesce(nullif(lms_chg_x(r, 'reversalRejectReasonDesc'), ''), reversalrejectreasondesc),
            reversalrejectreasoncode = coalesce(nullif(lms_chg_x(r, 'reversalRejectReasonCode'), ''), reversalrejectreasoncode),
            reversaltranid = coalesce(nullif(lms_chg_x(r, 'reversalTranId'), ''), reversaltranid),
            reversalrefno = coalesce(nullif(lms_chg_x(r, 'reversalRefNo'), ''), reversalrefno),
            menualinterestcomment = coalesce(nullif(lms_chg_x(r, 'menualInterestComment'), ''), menualinterestcomment),
            updateddate = localtimestamp
         where interestid = lms_int(lms_chg_x(r, 'InterestId'));
    end loop;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Credit interest (CreditInterestChargesOrclBAL)
-- ---------------------------------------------------------------------------------------------
create or replace function lms_chg_tenuredesc(p int) returns text
language sql immutable as $$
    select case p when 1 then 'Monthly' when 2 then 'Quaterly' when 3 then 'Half Yearly' when 4 then 'Yearly' else '' end
$$;

create or replace function udpaddcreditinterestdetails(p_creditinterestid text, p_tenure text, p_isfixed text, p_rate text,
    p_customerid text, p_userid text, p_reviewstatus text, p_status text, p_cursor inout refcursor)
language plpgsql as $$
declare v_id int := coalesce(lms_int(p_creditinterestid), 0);
begin
    if lms_int(p_tenure) not between 1 and 4 then
        open p_cursor for select 0 as "CurrID", 'Select a tenure.' as "Message";
        return;
    end if;
    if v_id <= 0 then
        if exists (select 1 from creditinterestconfig where customerid = lms_int(p_customerid)) then
            open p_cursor for select 0 as "CurrID", 'Credit interest is already configured for this customer.' as "Message";
            return;
        end if;
        insert into creditinterestconfig (customerid, tenure, interesttype, rate, status, reviewstatus, createdby)
        values (lms_int(p_customerid), lms_int(p_tenure), coalesce(lms_int(p_isfixed), 0), coalesce(lms_int(p_rate), 0),
                coalesce(lms_int(p_status), 1), coalesce(nullif(lms_int(p_reviewstatus), 0), 1), lms_int(p_userid))
        returning creditinterestid into v_id;
        open p_cursor for select v_id as "CurrID", 'Record Saved Successfully.' as "Message";
    else
        update creditinterestconfig set tenure = lms_int(p_tenure), interesttype = coalesce(lms_int(p_isfixed), 0),
               rate = coalesce(lms_int(p_rate), 0), status = coalesce(lms_int(p_status), status),
               reviewstatus = coalesce(nullif(lms_int(p_reviewstatus), 0), reviewstatus),
               updateby = lms_int(p_userid), updateddate = localtimestamp
         where creditinterestid = v_id;
        open p_cursor for select v_id as "CurrID", 'Record Updated Successfully.' as "Message";
    end if;
end $$;

-- The configuration of a customer; the second cursor holds it again while it waits for review.
create or replace function getcreditinterestconfig(p_customerid text, p_cursor inout refcursor, p_cursor2 inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select * from lms_chg_creditconfig(lms_int(p_customerid), false);
    open p_cursor2 for select * from lms_chg_creditconfig(lms_int(p_customerid), true);
end $$;

create or replace function lms_chg_creditconfig(p_customerid int, p_pending boolean)
returns table ("CreditInterestID" int, "CUSTOMERID" int, "InterestTYPE" int, "RATE" int, "CREATEDBY" int, "UPDATEBY" int,
               "STATUS" int, "REVIEWSTATUS" int, "Tenure" int, "TENUREDESC" text, "INTERESTTYPEDESC" text,
               "LastChargedDate" text, "createdbyname" text, "updatebyname" text, "CREATEDDATE" text, "UPDATEDDATE" text)
language sql stable as $$
    select c.creditinterestid, c.customerid, c.interesttype, c.rate, coalesce(c.createdby, 0), coalesce(c.updateby, 0),
           c.status, c.reviewstatus, c.tenure, lms_chg_tenuredesc(c.tenure),
           case when c.interesttype = 1 then 'Fixed' else 'Percentage' end,
           coalesce(to_char(c.lastchargeddate, 'YYYY-MM-DD HH24:MI:SS'), ''), lms_username(c.createdby)::text,
           lms_username(c.updateby)::text, to_char(c.createddate, 'YYYY-MM-DD HH24:MI:SS'),
           coalesce(to_char(c.updateddate, 'YYYY-MM-DD HH24:MI:SS'), '')
      from creditinterestconfig c
     where c.customerid = p_customerid and (not p_pending or c.reviewstatus in (1, 4))
$$;

-- Opens a credit-interest run for each account of the customer that has none open.
create or replace function insertintocreditinterestchargeaccountmaster(p_customerid text, p_loginuserid text,
    out v_cursor refcursor)
language plpgsql as $$
begin
    insert into creditinterestchargeaccountmaster (creditinterestid, customerid, accountid, amount, createdby)
    select c.creditinterestid, a.customerid, a.accountid, a.currentbalance, lms_int(p_loginuserid)
      from accountmaster a join creditinterestconfig c on c.customerid = a.customerid and c.status = 1
     where a.customerid = lms_int(p_customerid) and a.accountstatus = 1
       and not exists (select 1 from creditinterestchargeaccountmaster m
                        where m.accountid = a.accountid and m.chargestatus in (0, 1));
    open v_cursor for select count(*) as "Count" from creditinterestchargeaccountmaster
                       where customerid = lms_int(p_customerid) and chargestatus in (0, 1);
end $$;

create or replace function getaccountforcreditinterestwithpage(p_customerid text, p_loginuserid text, p_reviewstatus text,
    p_ids text, p_pageno text, p_pagesize text, out p_totalnoofrecords text, p_cursor inout refcursor)
language plpgsql as $$
declare v_size int := coalesce(lms_int(p_pagesize), 0); v_page int := coalesce(lms_int(p_pageno), 1);
begin
    select count(*)::text into p_totalnoofrecords
      from creditinterestchargeaccountmaster m
     where m.customerid = lms_int(p_customerid)
       and (coalesce(p_reviewstatus, '') = '' or m.reviewstatus::text = p_reviewstatus)
       and (coalesce(p_ids, '') = '' or m.creditinterestchargeaccountmasterid::text = any (string_to_array(replace(p_ids, ' ', ''), ',')));
    open p_cursor for
        select m.accountid as "accountid", m.amount as "amount", lms_acl_plain(a.accountnumber) as "accountnumber",
               coalesce(to_char(coalesce(m.lastintrestchargeddate, c.lastchargeddate), 'YYYY-MM-DD HH24:MI:SS'), '') as "LASTINTRESTCHARGEDDATE",
               case when c.interesttype = 1 then 'Fixed' else 'Percentage' end as "INTERESTTYPEDESC",
               c.interesttype as "INTERESTTYPE", c.rate as "RATE", lms_chg_tenuredesc(c.tenure) as "TENUREDESC",
               m.customerid as "CUSTOMERID", lms_acl_plain(a.accountname) as "ACCOUNTNAME",
               m.creditinterestchargeaccountmasterid as "creditinterestchargeaccountmasterid",
               m.chargestatus as "chargeStatus", m.reviewstatus as "Reviewstatus", ''::text as "SolId"
          from creditinterestchargeaccountmaster m
          join creditinterestconfig c on c.creditinterestid = m.creditinterestid
          join accountmaster a on a.accountid = m.accountid
         where m.customerid = lms_int(p_customerid)
           and (coalesce(p_reviewstatus, '') = '' or m.reviewstatus::text = p_reviewstatus)
           and (coalesce(p_ids, '') = '' or m.creditinterestchargeaccountmasterid::text = any (string_to_array(replace(p_ids, ' ', ''), ',')))
         order by m.creditinterestchargeaccountmasterid
         limit case when v_size > 0 then v_size end offset case when v_size > 0 then greatest(v_page - 1, 0) * v_size else 0 end;
end $$;

-- Moves the runs the XML names to a review and charge status (1 sent, 3 rejected, 4 approved:
-- the interest is queued and the account and the configuration were charged today).
create or replace function updateinsertcreditinterestcharge(p_xmldata text, p_loginid text, p_reviewstatus text,
    p_chargestatus text, out v_cursor refcursor)
language plpgsql as $$
declare r xml; v_id int;
begin
    foreach r in array xpath('/rows/xmldata', p_xmldata::xml) loop
        v_id := lms_int(lms_chg_x(r, 'creditinterestchargeaccountmasterid'));
        update creditinterestchargeaccountmaster
           set reviewstatus = lms_int(p_reviewstatus), chargestatus = lms_int(p_chargestatus),
               refno = coalesce(nullif(trim(lms_chg_x(r, 'refno')), ''), refno),
               lastintrestchargeddate = case when lms_int(p_chargestatus) = 4 then localtimestamp else lastintrestchargeddate end,
               updatedby = lms_int(p_loginid), updateddate = localtimestamp
         where creditinterestchargeaccountmasterid = v_id;
        if lms_int(p_chargestatus) = 4 then
            update creditinterestconfig c set lastchargeddate = localtimestamp
              from creditinterestchargeaccountmaster m
             where m.creditinterestchargeaccountmasterid = v_id and c.creditinterestid = m.creditinterestid;
        end if;
    end loop;
    open v_cursor for select 1 as "Done";
end $$;
