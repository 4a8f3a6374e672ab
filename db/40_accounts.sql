-- Accounts: the actions of api/AccountMasterApi served by AccountMasterOrclBAL, AccountService
-- (its clsDatabase calls) and BranchMasterOrclBAL (through AccountMasterOrclBAL).
--
-- Stored values that the code encrypts with clsEncr.Encrypt (account name and number, contact
-- person, mobile, e-mail, address, holding / IEC / AEO account numbers) are kept as ciphertext;
-- the database never decrypts. clsEncr.Encrypt has a fixed key and IV, so equal plain texts give
-- equal ciphertexts and the duplicate checks compare ciphertexts.
--
-- The maker-checker workflow of an account, in the review codes the other masters use:
--   a new account       1 pending, 2 approved, 3 rejected (changed in place until approved);
--   an edit             4 pending (the values wait in accountmasteredited), 5 approved (applied),
--                       6 rejected (dropped; the account keeps its approved values);
--   active / inactive   7 pending (the status waits in pendingstatus; DeleteAccountById),
--                       8 approved (applied), 9 rejected.
--   BulkAccountAuthorize: status 1 approves, 0 rejects the pending step. An account is in use
--   once approved (review 2, 5, 6, 8, 9) and active (accountstatus 1, else 0).
--
-- Customers (customermaster, db/30_customers.sql), branches (branchmaster, db/30_customers.sql),
-- ULBs (ulbmaster, db/35_ulbs.sql) and the LGD districts (lgddistrictcode, db/30_customers.sql)
-- are read here. The LGD lookups of the account form (GetStateCodeList, GetDistrictCodeList,
-- GetBlockCodeList, ...) are the procedures of db/30_customers.sql and db/52_beneficiaries.sql.

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------
create table if not exists accounttypemaster (
    atid    int primary key,
    atname  varchar(50) not null unique,   -- the label the user sees
    atvalue varchar(50) not null unique    -- the value the code stores (CommanCls.IsAccountType)
);

-- GetTypeMaster: the lookups of the account property form.
create table if not exists typemaster (
    typeid int primary key,
    type   varchar(50) not null,
    value  varchar(50) not null,
    unique (type, value)
);

create table if not exists accountmaster (
    accountid          serial primary key,
    accountname        text not null,          -- encrypted
    accountnumber      text not null,          -- encrypted
    accounttype        varchar(50),            -- accounttypemaster.atvalue
    pfmsaccounttype    varchar(20),            -- the MIVIVO account type: SNA, ZBA, HOLDING, AEO, IEC
    customerid         int,
    branchid           int not null default 0,
    bankname           varchar(200),
    contactperson      text,                   -- encrypted
    cd                 varchar(20),
    dstcd              varchar(20),
    prvccd             varchar(20),
    districtname       varchar(100),
    accountaddress     text,                   -- encrypted
    accountcode        varchar(50),
    mobilenumber       text,                   -- encrypted
    emailid            text,                   -- encrypted
    accountstatus      int not null default 1, -- 1 active, 0 inactive
    pendingstatus      int,                    -- the status a pending Active / InActive request sets
    currencycode       varchar(20),
    basecurrency       varchar(20),
    foreigncurrency    varchar(20),
    currentbalance     numeric(20, 2) not null default 0,
    accountdiscription varchar(200),
    reviewstatus       int not null default 1,
    mappedaccountid    int not null default 0,
    holdingacc         text,                   -- encrypted
    iceaccount         text,                   -- encrypted
    aeoaccount         text,                   -- encrypted
    holdingaccount     text,                   -- encrypted
    isifsc             int not null default 0,
    tehsilcd           varchar(20),
    blockcd            varchar(20),
    towncd             varchar(20),
    villagecd          varchar(20),
    users              text,                   -- user ids allowed on the account, comma separated
    sna                varchar(10) not null default '0',
    ulbid              int,
    ulbchildid         int,
    createdby          int,
    createddate        timestamp not null default localtimestamp,
    updatedby          int,
    updateddate        timestamp,
    authorisedby       int,
    authoriseddate     timestamp
);
create index if not exists accountmaster_accountnumber_idx on accountmaster (accountnumber);
create index if not exists accountmaster_customerid_idx on accountmaster (customerid);

-- The pending values of an edit of an authorised account, applied when the edit is approved.
create table if not exists accountmasteredited (
    accountid   int primary key references accountmaster (accountid),
    data        jsonb not null,            -- the accountmaster row as it will be
    updatedby   int,
    updateddate timestamp not null default localtimestamp
);

-- Each changed field of an account's save (old and new value as stored, encrypted where the account
-- is; action 3 add, 1 edit), read by the reports' account audit history.
create table if not exists accountaudithistory (
    id serial primary key, accountid int not null, fieldname varchar(100) not null, oldvalue text, newvalue text,
    action int not null, createdby int, createddate timestamp not null default localtimestamp
);
create or replace function lms_accountaudit(p_id int, p_old accountmaster, p_new accountmaster, p_by int) returns void
language sql as $$
    insert into accountaudithistory (accountid, fieldname, oldvalue, newvalue, action, createdby)
    select p_id, n.key, o.value #>> '{}', n.value #>> '{}', case when p_old.accountid is null then 3 else 1 end, p_by
    from jsonb_each(to_jsonb(p_new)) n left join jsonb_each(to_jsonb(p_old)) o on o.key = n.key
    where n.key not in ('accountid', 'reviewstatus', 'pendingstatus', 'currentbalance', 'createdby', 'createddate', 'updatedby',
                        'updateddate', 'authorisedby', 'authoriseddate')
      and n.value <> 'null'::jsonb and (o.value is null or o.value is distinct from n.value)
$$;

-- The sweep properties of an account in a link structure (saved by the account-link jobs,
-- AddUpdateAccountProperties; read here by GetAccountProperties).
create table if not exists accountproperties (
    acpropertyid              serial primary key,
    aclinkrelationid          int not null default 0,
    accountid                 int,
    accounttype               varchar(50),
    sweepmethod               varchar(50),
    fixedsweepamount          numeric(20, 2) not null default 0,
    fixedsweeppercentamt      numeric(20, 2) not null default 0,
    targetbalanceamount       numeric(20, 2) not null default 0,
    frequency                 varchar(50),
    frequencyday              varchar(50),
    frequencytime             varchar(50),
    sweeppriority             int not null default 0,
    sweepdirection            varchar(50),
    reversesweep              int not null default 0,
    reversesweepfrequency     varchar(50),
    reversefrequencyday       varchar(50),
    triggerpoint              varchar(50),
    transferlimitpercentage   int not null default 0,
    transferlimitvalue        int not null default 0,
    maximumamtdeficit         int not null default 0,
    maximumtransferfromparent int not null default 0,
    minimumtransferfromparent int not null default 0,
    abovesurplusfromchild     int not null default 0,
    sweepstatus               int not null default 0,
    structureid               int,
    createdby                 int,
    createddate               timestamp not null default localtimestamp
);

-- The bank's core banking accounts ("Finacle DB" of CommanCls.checkBalanceFromFinacleDb and
-- GetAccoundDetails): the outside bank's own data, which no job of this application makes.
-- foracid is the plain account number as the bank knows it; lms_encrypt(foracid) is the same
-- number as this application stores it, so the bank's rows meet accountmaster.
create table if not exists finaclegam (
    foracid       varchar(20) primary key,
    acct_name     varchar(100),
    clr_bal_amt   numeric(20, 2) not null default 0,
    address_line1 varchar(200),
    address_line2 varchar(200),
    ifsc_code     varchar(11),
    sol_desc      varchar(100)
);

-- ---------------------------------------------------------------------------------------------
-- Seeds: lookups
-- ---------------------------------------------------------------------------------------------
insert into accounttypemaster (atid, atname, atvalue) values
    (1, 'Saving A/c', 'SavingAccount'), (2, 'Current A/c', 'CurrentAccount'),
    (3, 'Loan A/c', 'LoanAccount'), (4, 'Escrow A/c', 'EscrowAccount'),
    (5, 'Correspondent A/c', 'CorrespondentAccount'), (6, 'Virtual A/c', 'VirtualAccount')
on conflict do nothing;

insert into typemaster (typeid, type, value) values
    (1, 'SweepMethod', 'Zero Balance'), (2, 'SweepMethod', 'Target Balance'),
    (3, 'SweepMethod', 'Fixed Amount'), (4, 'SweepMethod', 'Fixed Percentage'),
    (5, 'Frequency', 'Daily'), (6, 'Frequency', 'Weekly'), (7, 'Frequency', 'Monthly'),
    (8, 'SweepDirection', 'Upward'), (9, 'SweepDirection', 'Downward'),
    (10, 'TriggerPoint', 'EOD'), (11, 'TriggerPoint', 'MOD')
on conflict do nothing;

-- Core banking accounts: those of the bank gateway stand-in (stubs/BankGateway/bank.json), with
-- their opening balances.
insert into finaclegam (foracid, acct_name, clr_bal_amt, address_line1, address_line2, ifsc_code, sol_desc) values
    ('100000000001', 'Municipal Council Treasury', 5000000.00,
     '1 Bank Street', 'Mumbai 400001', 'LMSB0000001', 'Fort'),
    ('100000000002', 'Ward Works Account', 250000.00,
     '1 Bank Street', 'Mumbai 400001', 'LMSB0000001', 'Fort'),
    ('100000000003', 'Scheme Pool Account', 1000000.00,
     '12 FC Road', 'Pune 411005', 'LMSB0000002', 'Shivaji Nagar'),
    ('100000000004', 'Vendor Payments Account', 10000.00,
     '12 FC Road', 'Pune 411005', 'LMSB0000002', 'Shivaji Nagar'),
    ('100000000005', 'Charges and GST Account', 0.00,
     '1 Bank Street', 'Mumbai 400001', 'LMSB0000001', 'Fort')
on conflict do nothing;

-- ---------------------------------------------------------------------------------------------
-- Account list, view and export
-- ---------------------------------------------------------------------------------------------
-- The select of the account lists; $1 is the signed-in user (checker and admin rights).
create or replace function lms_accountselect() returns text language sql immutable as $q$
select $s$
select a.accountid as "AccountId", a.contactperson as "ContactPerson", a.cd as "Cd",
       a.dstcd as "DstCd", a.prvccd as "PrvcCd", a.mobilenumber as "MobileNumber",
       a.emailid as "EmailId", coalesce(b.bankname, a.bankname) as "BankName",
       a.accountname as "AccountName", a.accountnumber as "AccountNumber",
       a.accounttype as "AccountType", a.customerid as "CustomerId", a.branchid as "BranchId",
       b.branchname as "BranchName", c.customername as "CustomerName",
       a.accountstatus as "AccountStatus", a.currencycode as "CurrencyCode",
       a.basecurrency as "BaseCurrency", a.foreigncurrency as "ForeignCurrency",
       a.currentbalance as "CurrentBalance", a.accountdiscription as "AccountDiscription",
       b.branchcode as "BranchCode", c.corporationcode as "CorporationCode",
       a.reviewstatus as "ReviewStatus",
       case when a.reviewstatus in (1, 3) then 0 else 1 end as "IsAccountTypeDisable",
       a.reviewstatus as "filterStatus",
       case when a.reviewstatus in (1, 4, 7) then 'Pending' when a.reviewstatus in (3, 6, 9) then 'Rejected'
            when a.accountstatus = 1 then 'Active' else 'InActive' end as "filterNewStatus",
       a.createdby as "CreatedBy", a.updatedby as "UpdatedBy",
       case when a.reviewstatus in (1, 2, 3) then 'New' when a.reviewstatus in (4, 5, 6) then 'Edit'
            when coalesce(a.pendingstatus, a.accountstatus) = 0 then 'InActive' else 'Active' end as "RequestType",
       coalesce(a.updateddate, a.createddate) as sortdate, a.createddate as "CreatedDate",
       a.updateddate as updatedate, cu.firstname as "FirstName", uu.username as "UpdatedName",
       cu.usertype as "UserType",
       case when me.isadmin or a.reviewstatus in (1, 4, 7) and coalesce(a.updatedby, a.createdby) <> me.userid
            then 1 else 0 end as checkeraccess,
       case when me.isadmin then 1 else 0 end as "Adminaccesss",
       a.mappedaccountid as "MappedAccountId", ma.accountnumber as "MappedAccountNumber",
       b.correspondentbank as "CORRESPONDENTBANK", a.tehsilcd as "TehsilCd", a.blockcd as "BlockCd",
       a.towncd as "TownCd", a.villagecd as "VillageCd", a.pfmsaccounttype as "MIVIVOAccountType",
       a.holdingacc as "HoldingACC", a.iceaccount as "ICEAccount", a.aeoaccount as "AEOAccount",
       b.ifsccode as "IFSCCode", a.holdingaccount as "HoldingAccount",
       a.accountaddress as "AccountAddress", a.ulbid as "ULBID", a.ulbchildid as "ULBChildId",
       a.sna as "SNA", a.users as "USERS", a.accountcode as "ACCOUNTCODE"
  from accountmaster a
  left join customermaster c on c.custpkid = a.customerid
  left join branchmaster b on b.branchid = a.branchid
  left join usermaster cu on cu.userid = a.createdby
  left join usermaster uu on uu.userid = a.updatedby
  left join accountmaster ma on ma.accountid = a.mappedaccountid and a.mappedaccountid > 0
  cross join (select u.userid, u.userid is not null and exists (select 1 from userrolemapping r
                                                where r.userid = u.userid and r.roleid = 1) as isadmin
                from (select $1::int as id) x left join usermaster u on u.userid = x.id) me
$s$
$q$;

-- GetAccountMaster: the page of accounts that match the filters, then the count of all matches.
create or replace function getaccountmaster(v_userid int, v_pageno int, v_pagesize int, v_accountid int,
    v_accountname text, v_accountnumber text, v_accounttype int, v_branchname text, v_craetedby text,
    v_createddate timestamp, v_corpcode text, v_requesttype int, v_status int, v_sortorder text,
    v_cursor refcursor default null, v_cursor2 refcursor default null)
returns setof refcursor language plpgsql as $$
declare
    c1 refcursor;
    c2 refcursor;
    filtered text;
    ord text;
begin
    filtered := 'select * from (' || lms_accountselect() || ') l where ($2 = 0 or l."AccountId" = $2)
        and ($3::text is null or l."AccountName" = $3) and ($4::text is null or l."AccountNumber" = $4)
        and ($5::int is null or l."AccountType" = (select atvalue from accounttypemaster where atid = $5))
        and ($6::text is null or l."BranchName" ilike ''%'' || $6 || ''%'' or l."BranchId"::text = $6)
        and ($7::text is null or l."FirstName" = $7)
        and ($8::timestamp is null or l."CreatedDate"::date = $8::date)
        and ($9::text is null or l."CorporationCode" = $9)
        and ($10::int is null or (l."ReviewStatus" - 1) / 3 + 1 = $10)
        and ($11::int is null or l."ReviewStatus" = $11)';
    ord := case lower(coalesce(v_sortorder, '')) when 'asc' then 'sortdate asc' else 'sortdate desc' end;
    open c1 for execute filtered || ' order by ' || ord || ', "AccountId" desc limit $12 offset $13'
        using v_userid, coalesce(v_accountid, 0), v_accountname, v_accountnumber, v_accounttype,
              v_branchname, v_craetedby, v_createddate, v_corpcode, v_requesttype, v_status,
              coalesce(v_pagesize, 2147483647),
              case when coalesce(v_pageno, 1) < 1 or v_pagesize is null then 0
                   else (coalesce(v_pageno, 1) - 1) * v_pagesize end;
    return next c1;
    open c2 for execute 'select count(*) as count from (' || filtered || ') f'
        using v_userid, coalesce(v_accountid, 0), v_accountname, v_accountnumber, v_accounttype,
              v_branchname, v_craetedby, v_createddate, v_corpcode, v_requesttype, v_status;
    return next c2;
end $$;

-- getaccountmasterexport: every account, newest first.
create or replace function getaccountmasterexport(v_userid int) returns setof refcursor
language plpgsql as $$
declare c refcursor;
begin
    open c for execute 'select * from (' || lms_accountselect() || ') l order by sortdate desc' using v_userid;
    return next c;
end $$;

-- GetAccountMasterById (AccountService): one account with its branch.
create or replace function getaccountmasterbyid(accountid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select a.accountid as "AccountId", a.accountname as "AccountName", a.accountstatus as "AccountStatus",
               a.accounttype as "AccountType", a.accountnumber as "AccountNumber",
               a.accountdiscription as "AccountDiscription", b.branchcode as "BranchCode",
               b.branchname as "BranchName", null::text as "BICCode", b.ifsccode as "IFSCCode",
               null::text as "MICPCode", a.currencycode as "CurrencyCode", a.basecurrency as "BaseCurrency",
               a.foreigncurrency as "ForeignCurrency", a.currentbalance as "CurrentBalance",
               c.corporationcode as "CorporationCode", a.reviewstatus as "ReviewStatus"
          from accountmaster a
          left join branchmaster b on b.branchid = a.branchid
          left join customermaster c on c.custpkid = a.customerid
         where a.accountid = getaccountmasterbyid.accountid;
end $$;

-- GetEditedAccountMasterById: the account as it will be once authorised (its pending edit if any).
create or replace function geteditedaccountmasterbyid(v_accountid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select a.accountid as "AccountId", a.accountnumber as "AccountNumber", a.accountstatus as "AccountStatus",
               a.accountname as "AccountName", a.accounttype as "AccountType",
               a.accountdiscription as "AccountDiscription", a.currencycode as "CurrencyCode",
               a.basecurrency as "BaseCurrency", a.foreigncurrency as "ForeignCurrency",
               a.currentbalance as "CurrentBalance", a.mobilenumber as "MobileNumber", a.emailid as "EmailId",
               coalesce(b.bankname, a.bankname) as "BankName", a.contactperson as "ContactPerson",
               a.cd as "Cd", a.dstcd as "DstCd", a.prvccd as "PrvcCd", c.customername as "CustomerName",
               b.branchname as "BranchName", m.reviewstatus as "ReviewStatus", a.customerid as "CustomerId",
               a.branchid as "BranchId", a.mappedaccountid as "MappedAccountId",
               ma.accountnumber as "MappedAccountNumber", a.accountcode as "ACCOUNTCODE",
               a.accountaddress as "ACCOUNTADDRESS", a.pfmsaccounttype as "MIVIVOAccountType",
               a.iceaccount as "ICEAccount", a.aeoaccount as "AEOAccount", a.holdingacc as "HoldingACC",
               a.tehsilcd as "TehsilCd", a.blockcd as "BlockCd", a.towncd as "TownCd",
               a.villagecd as "VillageCd", b.ifsccode as "IFSCCode", a.sna as "SNA", a.ulbid as "ULBID",
               a.ulbchildid as "ULBChildId", a.holdingaccount as "HoldingAccount", a.users as "USERS",
               a.createddate as "CreatedDate", a.updateddate as "UpdatedDate"
          from accountmaster m
          join lateral (select (jsonb_populate_record(m, e.data)).* from accountmasteredited e
                         where e.accountid = m.accountid
                        union all select m.* where not exists
                            (select 1 from accountmasteredited e where e.accountid = m.accountid)) a on true
          left join branchmaster b on b.branchid = a.branchid
          left join customermaster c on c.custpkid = a.customerid
          left join accountmaster ma on ma.accountid = a.mappedaccountid and a.mappedaccountid > 0
         where m.accountid = v_accountid;
end $$;

-- GetCreatedNUpatedDateOfAccountMaster: who made the account and when; who changed it last.
create or replace function getcreatednupateddateofaccountmaster(v_accountid int, v_cursor refcursor default null)
returns setof refcursor language plpgsql as $$
declare c1 refcursor; c2 refcursor;
begin
    open c1 for select u.firstname as "FirstName", u.lastname as "LastName",
                       to_char(a.createddate, 'DD-MM-YYYY HH:MI AM') as "CreatedDate"
                  from accountmaster a join usermaster u on u.userid = a.createdby
                 where a.accountid = v_accountid;
    return next c1;
    open c2 for select u.firstname as "FirstName", u.lastname as "LastName",
                       to_char(a.updateddate, 'DD-MM-YYYY HH:MI AM') as "UpdateDate"
                  from accountmaster a join usermaster u on u.userid = a.updatedby
                 where a.accountid = v_accountid and a.updateddate is not null;
    return next c2;
end $$;

-- UDPGetIndentAccountMaster: the accounts an indent (a fund disbursement request, indentmaster of
-- db/42_account_links.sql) moves money from and to.
create or replace function udpgetindentaccountmaster(v_fundid int) returns setof refcursor
language plpgsql as $$
declare c refcursor;
begin
    open c for execute 'select * from (' || lms_accountselect() || ') l
        where l."AccountId" in (select unnest(array[fromaccountid, toaccountid]) from indentmaster where indentid = $2)
        order by l."AccountId"' using null::int, v_fundid;
    return next c;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Save, status, authorisation
-- ---------------------------------------------------------------------------------------------
-- Writes the values a maker gives (not the workflow, balance or audit columns) into an account.
create or replace function lms_applyaccount(p_id int, r accountmaster) returns void language plpgsql as $$
begin
    update accountmaster set accountname = r.accountname, accountnumber = r.accountnumber,
           accounttype = r.accounttype, pfmsaccounttype = r.pfmsaccounttype, customerid = r.customerid,
           branchid = r.branchid, bankname = r.bankname, contactperson = r.contactperson, cd = r.cd,
           dstcd = r.dstcd, prvccd = r.prvccd, districtname = r.districtname,
           accountaddress = r.accountaddress, accountcode = r.accountcode, mobilenumber = r.mobilenumber,
           emailid = r.emailid, currencycode = r.currencycode, basecurrency = r.basecurrency,
           foreigncurrency = r.foreigncurrency, accountdiscription = r.accountdiscription,
           mappedaccountid = r.mappedaccountid, holdingacc = r.holdingacc, iceaccount = r.iceaccount,
           aeoaccount = r.aeoaccount, holdingaccount = r.holdingaccount, isifsc = r.isifsc,
           tehsilcd = r.tehsilcd, blockcd = r.blockcd, towncd = r.towncd, villagecd = r.villagecd,
           users = r.users, sna = r.sna, ulbid = r.ulbid, ulbchildid = r.ulbchildid,
           accountstatus = r.accountstatus, currentbalance = r.currentbalance
     where accountid = p_id;
end $$;

create or replace function addupdateaccountmaster(v_accountid int, v_contactperson text, v_cd text,
    v_dstcd text, v_prvccd text, v_accountaddress text, v_accountcode text, v_mobilenumber text,
    v_emailid text, v_bankname text, v_accountname text, v_accountnumber text, v_accounttype text,
    v_customerid int, v_branchid int, v_accountstatus int, v_currencycode text, v_basecurrency text,
    v_foreigncurrency text, v_currentbalance numeric, v_accountdiscription text, v_reviewstatus int,
    v_userid int, v_mappedaccountid int, v_viewmode text, v_mivivoaccounttype text, v_holdingacc text,
    v_iceaccount text, v_aeoaccount text, v_isifsc int, v_tehsilcd text, v_blockcd text,
    v_towncd text, v_villagecd text, v_districtname text, v_holdingaccount text, v_users text,
    v_sna text, v_ulbid text, v_ulbchildid text, v_cursor inout refcursor)
language plpgsql as $$
declare
    msg text;
    id int := coalesce(v_accountid, 0);
    cur accountmaster;
    nr accountmaster;
begin
    if exists (select 1 from accountmaster where accountnumber = v_accountnumber and accountid <> id) then
        open v_cursor for select 'Account Number already exists' as "Message", 0 as "CurrentAccountId",
                                 coalesce(v_reviewstatus, 0) as "reviewStatus";
        return;
    end if;
    if exists (select 1 from accountmaster where accountname = v_accountname and accountid <> id
                  and customerid is not distinct from v_customerid) then
        open v_cursor for select 'Account Name already exists' as "Message", 0 as "CurrentAccountId",
                                 coalesce(v_reviewstatus, 0) as "reviewStatus";
        return;
    end if;
    if id > 0 then
        select * into cur from accountmaster where accountid = id;
        if not found then
            open v_cursor for select 'Account not found' as "Message", 0 as "CurrentAccountId",
                                     coalesce(v_reviewstatus, 0) as "reviewStatus";
            return;
        end if;
    end if;

    nr := cur;
    nr.accountname := v_accountname;           nr.accountnumber := v_accountnumber;
    nr.accounttype := v_accounttype;           nr.pfmsaccounttype := v_mivivoaccounttype;
    nr.customerid := v_customerid;             nr.branchid := coalesce(v_branchid, 0);
    nr.bankname := v_bankname;                 nr.contactperson := v_contactperson;
    nr.cd := v_cd;                             nr.dstcd := v_dstcd;
    nr.prvccd := v_prvccd;                     nr.districtname := v_districtname;
    nr.accountaddress := v_accountaddress;     nr.accountcode := v_accountcode;
    nr.mobilenumber := v_mobilenumber;         nr.emailid := v_emailid;
    nr.accountstatus := coalesce(v_accountstatus, 1);
    nr.currencycode := v_currencycode;         nr.basecurrency := v_basecurrency;
    nr.foreigncurrency := v_foreigncurrency;   nr.currentbalance := coalesce(v_currentbalance, 0);
    nr.accountdiscription := v_accountdiscription;
    nr.mappedaccountid := coalesce(v_mappedaccountid, 0);
    nr.holdingacc := v_holdingacc;             nr.iceaccount := v_iceaccount;
    nr.aeoaccount := v_aeoaccount;             nr.holdingaccount := v_holdingaccount;
    nr.isifsc := coalesce(v_isifsc, 0);        nr.tehsilcd := v_tehsilcd;
    nr.blockcd := v_blockcd;                   nr.towncd := v_towncd;
    nr.villagecd := v_villagecd;               nr.users := v_users;
    nr.sna := coalesce(v_sna, '0');            nr.ulbid := nullif(v_ulbid, '')::int;
    nr.ulbchildid := nullif(v_ulbchildid, '')::int;

    if id = 0 then
        insert into accountmaster (accountname, accountnumber, accounttype, pfmsaccounttype, customerid,
            branchid, bankname, contactperson, cd, dstcd, prvccd, districtname, accountaddress, accountcode,
            mobilenumber, emailid, accountstatus, currencycode, basecurrency, foreigncurrency,
            currentbalance, accountdiscription, reviewstatus, mappedaccountid, holdingacc,
            iceaccount, aeoaccount, holdingaccount, isifsc, tehsilcd, blockcd, towncd, villagecd, users,
            sna, ulbid, ulbchildid, createdby)
        values (nr.accountname, nr.accountnumber, nr.accounttype, nr.pfmsaccounttype, nr.customerid,
            nr.branchid, nr.bankname, nr.contactperson, nr.cd, nr.dstcd, nr.prvccd, nr.districtname,
            nr.accountaddress, nr.accountcode, nr.mobilenumber, nr.emailid, nr.accountstatus,
            nr.currencycode, nr.basecurrency, nr.foreigncurrency, nr.currentbalance,
            nr.accountdiscription, 1, nr.mappedaccountid, nr.holdingacc, nr.iceaccount,
            nr.aeoaccount, nr.holdingaccount, nr.isifsc, nr.tehsilcd, nr.blockcd, nr.towncd,
            nr.villagecd, nr.users, nr.sna, nr.ulbid, nr.ulbchildid, v_userid)
        returning accountid into id;
        msg := 'Account saved successfully and sent for authorization';
    elsif cur.reviewstatus = 7 then
        open v_cursor for select 'Account has a pending request' as "Message", 0 as "CurrentAccountId",
                                 cur.reviewstatus as "reviewStatus";
        return;
    elsif cur.reviewstatus not in (1, 3) then
        -- an approved account: the edit waits for authorisation, the account keeps its values
        delete from accountmasteredited where accountid = id;
        insert into accountmasteredited (accountid, data, updatedby) values (id, to_jsonb(nr), v_userid);
        perform lms_accountaudit(id, cur, nr, v_userid);
        update accountmaster set reviewstatus = 4, updatedby = v_userid, updateddate = localtimestamp
         where accountid = id;
        open v_cursor for select 'Account updated successfully and sent for authorization' as "Message",
                                 id as "CurrentAccountId", 4 as "reviewStatus";
        return;
    else
        -- a new account not yet authorised (pending or rejected): changed in place
        perform lms_applyaccount(id, nr);
        update accountmaster set reviewstatus = 1, updatedby = v_userid, updateddate = localtimestamp
         where accountid = id;
        msg := 'Account updated successfully and sent for authorization';
    end if;
    perform lms_accountaudit(id, cur, nr, v_userid);
    open v_cursor for select msg as "Message", id as "CurrentAccountId", 1 as "reviewStatus";
end $$;

-- Approve (v_status 1) or reject (v_status 0) the pending step of an account; v_reviewstatus is
-- the review status the checker saw, and nothing is done if the account has moved on since.
create or replace function bulkaccountauthorize(v_accountid int, v_reviewstatus int, v_status int,
    v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    cur accountmaster;
    e accountmaster;
    approve boolean := v_status = 1;
    msg text;
begin
    select * into cur from accountmaster where accountid = v_accountid;
    if not found or cur.reviewstatus not in (1, 4, 7)
       or cur.reviewstatus <> coalesce(v_reviewstatus, cur.reviewstatus) then
        open v_cursor for select 'Nothing to authorize' as "Message", 0 as "Result";
        return;
    end if;
    if approve and cur.reviewstatus = 4 then
        e := jsonb_populate_record(cur, (select data from accountmasteredited where accountid = v_accountid));
        e.currentbalance := cur.currentbalance;
        perform lms_applyaccount(v_accountid, e);
    elsif approve and cur.reviewstatus = 7 then
        update accountmaster set accountstatus = coalesce(pendingstatus, accountstatus) where accountid = v_accountid;
    end if;
    delete from accountmasteredited where accountid = v_accountid;
    update accountmaster set reviewstatus = cur.reviewstatus + case when approve then 1 else 2 end,
           pendingstatus = null, authorisedby = v_userid, authoriseddate = localtimestamp
     where accountid = v_accountid;
    msg := case when approve then 'Account authorized successfully' else 'Account rejected successfully' end;
    open v_cursor for select msg as "Message", 1 as "Result";
end $$;

-- DeleteAccountById: the request to make an account active (1) or inactive (0). An account not
-- yet approved changes at once; an approved one waits for authorisation (review 7).
create or replace function deleteaccountbyid(v_accountid int, v_userid int, iv_accountstatus int,
    v_message inout refcursor)
language plpgsql as $$
declare
    cur accountmaster;
    msg text;
begin
    select * into cur from accountmaster where accountid = v_accountid;
    if not found then
        msg := 'Account not found';
    elsif cur.reviewstatus in (4, 7) then
        msg := 'Account has a pending request';
    elsif cur.accountstatus = iv_accountstatus then
        msg := case when iv_accountstatus = 0 then 'Account is already inactive' else 'Account is already active' end;
    elsif cur.reviewstatus in (1, 3) then
        update accountmaster set accountstatus = iv_accountstatus, updatedby = v_userid,
               updateddate = localtimestamp where accountid = v_accountid;
        msg := case when iv_accountstatus = 0 then 'Account deactivated successfully' else 'Account activated successfully' end;
    else
        update accountmaster set pendingstatus = iv_accountstatus, reviewstatus = 7,
               updatedby = v_userid, updateddate = localtimestamp where accountid = v_accountid;
        msg := case when iv_accountstatus = 0 then 'Account deactivation sent for authorization'
                    else 'Account activation sent for authorization' end;
    end if;
    open v_message for select msg as "Message";
end $$;

create or replace function deletebulkaccountbyid(v_accountid int, v_userid int, iv_accountstatus int,
    v_message inout refcursor)
language plpgsql as $$
begin
    select d.v_message into v_message from deleteaccountbyid(v_accountid, v_userid, iv_accountstatus, v_message) d;
end $$;

-- The business rules (bizrulemaster, db/55_budgets_rules.sql) that move money from or to an
-- inactive account stop (status 0); answers how many stopped.
create or replace function changebizrulestatusbasedonaccount(v_accountid int, v_cursor inout refcursor)
language plpgsql as $$
declare n int := 0;
begin
    if exists (select 1 from accountmaster where accountid = v_accountid and accountstatus = 0) then
        update bizrulemaster set status = 0, updateddate = localtimestamp
         where status = 1 and isdelete = 0 and v_accountid in (fromaccountid, toaccountid);
        get diagnostics n = row_count;
    end if;
    open v_cursor for select n as "Count";
end $$;

-- ---------------------------------------------------------------------------------------------
-- Duplicate, SNA and branch checks
-- ---------------------------------------------------------------------------------------------
-- 1 when another account has this number (as stored, or in plain text as the upload gives it);
-- acnumber gives the number as stored.
create or replace function udpisaccountumberinused(v_accountnumber text, v_accountid int, v_branchid int,
    v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select case when exists (select 1 from accountmaster where accountnumber in (v_accountnumber, lms_storedform(v_accountnumber))
                                    and accountid <> coalesce(v_accountid, 0)) then 1 else 0 end as result,
               lms_storedform(v_accountnumber) as acnumber;
end $$;

-- 1 when another account of the customer has this name (in plain text, or as stored), else 0.
-- (UploadAccount gives no customer: its third argument is the cursor.)
create or replace function udpisaccountnameinused(v_accountname text, v_accountid int, v_customerid text default null,
    v_cursor inout refcursor default null)
language plpgsql as $$
begin
    open v_cursor for
        select case when exists (select 1 from accountmaster where accountname in (v_accountname, lms_encrypt(trim(v_accountname)))
                                    and accountid <> coalesce(v_accountid, 0)
                                    and (nullif(v_customerid, '0') is null or customerid = v_customerid::int))
                    then 1 else 0 end as result;
end $$;

-- 1 when a live account link structure (db/42_account_links.sql) holds the account, else 0.
create or replace function udpisaccountusedinaccountlinkmaster(v_accountid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select case when exists (select 1 from accountlinkrelation r join accountlinkmaster l on l.aclinkid = r.aclinkid
                                  where r.accountid = v_accountid and l.isdelete = 0 and l.refaclinkid is null)
                    then 1 else 0 end as "IsUsed";
end $$;

-- Count of SNA accounts (the state has one single nodal account).
create or replace function verifysinglesnaaccount(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select count(*) as "Count" from accountmaster
                       where pfmsaccounttype = 'SNA' and reviewstatus <> 3;
end $$;

-- VerifyAccountToBranch: the bank's account (plain number) is held at the branch (same IFSC).
create or replace function verifyaccounttobranch(iv_accountnumber text, v_branchid int) returns setof refcursor
language plpgsql as $$
declare c refcursor; msg text;
begin
    if not exists (select 1 from finaclegam where foracid = iv_accountnumber) then
        msg := 'Account number does not exist';
    elsif exists (select 1 from finaclegam f join branchmaster b on b.ifsccode = f.ifsc_code
                   where f.foracid = iv_accountnumber and b.branchid = v_branchid) then
        msg := 'Success';
    else
        msg := 'Account does not belong to the selected branch';
    end if;
    open c for select msg as "Message";
    return next c;
end $$;

-- The user's ZBA accounts (the user is among the account's users).
create or replace function verifyzbatouser(v_userid text, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select count(*) as count from accountmaster
                       where pfmsaccounttype = 'ZBA' and v_userid = any (string_to_array(users, ','));
end $$;

-- ---------------------------------------------------------------------------------------------
-- Lookups
-- ---------------------------------------------------------------------------------------------
create or replace function udpgetaccounttype(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select atid as "AtId", atname as "AtName", atvalue as "AtValue"
                        from accounttypemaster order by atid;
end $$;

create or replace function gettypemaster(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select typeid as "TypeId", type as "Type", value from typemaster order by typeid;
end $$;

-- GetAccountProperties (AccountService): the sweep properties of an account.
create or replace function getaccountproperties(accountid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select p.acpropertyid as "AcPropertyId", p.aclinkrelationid as "AcLinkRelationId",
               p.accounttype as "AccountType", p.sweepmethod as "SweepMethod",
               p.fixedsweepamount::int as "FixedSweepAmount", p.targetbalanceamount as "TargetBalanceAmount",
               p.frequency as "Frequency", p.frequencyday as "FrequencyDay", p.frequencytime as "FrequencyTime",
               p.sweeppriority as "SweepPriority", p.sweepdirection as "SweepDirection",
               case when p.reversesweep = 1 then 'True' else 'False' end as "ReverseSweep",
               p.reversesweepfrequency as "ReverseSweepFrequency", p.reversefrequencyday as "ReverseFrequencyDay",
               p.triggerpoint as "TriggerPoint", p.transferlimitpercentage as "TransferLimitPercentage",
               p.transferlimitvalue as "TransferLimitValue", p.maximumamtdeficit as "MaximumAmtDeficit",
               p.maximumtransferfromparent as "MaximumTransferFromParent",
               p.minimumtransferfromparent as "MinimumTransferFromParent",
               p.abovesurplusfromchild as "AboveSurplusFromChild",
               case when p.sweepstatus = 1 then 'True' else 'False' end as "SweepStatus"
          from accountproperties p
         where p.accountid = getaccountproperties.accountid
         order by p.acpropertyid;
end $$;

-- Holding accounts of a MIVIVO account type (HOLDING when none is given).
create or replace function getholdingaccontlist(v_accounttype text) returns setof refcursor
language plpgsql as $$
declare c refcursor;
begin
    open c for select accountnumber, accountname as "ACCOUNTNAME" from accountmaster
                where pfmsaccounttype = upper(coalesce(v_accounttype, 'HOLDING'))
                  and reviewstatus in (2, 5, 6, 8, 9) and accountstatus = 1
                order by accountid;
    return next c;
end $$;

create or replace function getholdingacc(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select a.accountid as "AccountId", a.accountname, a.accountnumber as "AccountNumber",
               u.ulbname, a.pfmsaccounttype as "MIVIVOAccountType"
          from accountmaster a left join ulbmaster u on u.id = a.ulbid
         where a.pfmsaccounttype = 'HOLDING' and a.reviewstatus in (2, 5, 6, 8, 9) and a.accountstatus = 1
         order by a.accountid;
end $$;

create or replace function getadminexpensesacc(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select a.accountid as "AccountId", a.accountnumber as "AccountNumber", u.ulbname
          from accountmaster a left join ulbmaster u on u.id = a.ulbid
         where a.pfmsaccounttype = 'AEO' and a.reviewstatus in (2, 5, 6, 8, 9) and a.accountstatus = 1
         order by a.accountid;
end $$;

-- The district of an LGD district code; no row for an unknown code.
create or replace function getdistrictname(v_dstcd text, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select districtname from lgddistrictcode where districtlgdcode::text = trim(v_dstcd);
end $$;

-- ---------------------------------------------------------------------------------------------
-- Customers and branches as the account form needs them
-- ---------------------------------------------------------------------------------------------
-- 'customer': the authorised active customers; 'branch': the authorised active branches.
create or replace function udpgetcustomerandbranch(v_vflag text, v_cursor inout refcursor) language plpgsql as $$
begin
    if lower(v_vflag) = 'customer' then
        open v_cursor for select custpkid as "CustPkId", customername as "CustomerName",
                                 corporationcode as "CorporationCode"
                            from customermaster where status = 1 and isdelete = 0
                           order by customername;
    else
        open v_cursor for select b.branchid as "BranchId", b.branchname as "BranchName",
                                 b.district as districtname, s.statename
                            from branchmaster b left join statemaster s on s.stateid = b.stateid
                           where b.status = 1 and b.isdelete = 0
                           order by b.branchname;
    end if;
end $$;

-- The branches with their bank, IFSC and correspondent bank.
create or replace function udpgetbranchname(v_vflag text, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select b.branchid as "BranchId", b.bankname as "BankName", b.branchname as "BranchName",
                             b.ifsccode as "IFSCCode", b.correspondentbank as "CorrespondentBank",
                             b.district as districtname, s.statename
                        from branchmaster b left join statemaster s on s.stateid = b.stateid
                       where b.status = 1 and b.isdelete = 0
                       order by b.bankname, b.branchname;
end $$;

-- The branch that has this IFSC code, else 0.
create or replace function udpisifscexists(v_ifsccode text, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select coalesce((select branchid from branchmaster where upper(ifsccode) = upper(v_ifsccode)
                                        order by branchid limit 1), 0) as branchid;
end $$;

-- The branch of this id if it exists, else 0.
create or replace function getbranchidforaddaccount(v_branchid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select coalesce((select branchid from branchmaster where branchid = v_branchid), 0) as branchid;
end $$;

-- The correspondent bank of a branch.
create or replace function udpisselsavobankyesno(v_branchid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select correspondentbank from branchmaster where branchid = v_branchid;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Balances and account details from the bank's core system
-- ---------------------------------------------------------------------------------------------
-- getBalanceFromaFinacleDb: the clear balance of each account number of the XML
-- (<rows><xmldata><AccountNumber>..</AccountNumber></xmldata>..</rows>); none for an unknown one.
create or replace function getbalancefromafinacledb(p_xmldata text) returns setof refcursor
language plpgsql as $$
declare c refcursor;
begin
    open c for
        select f.clr_bal_amt as "CurrentBalance", f.foracid as "AccountNumber"
          from unnest(xpath('/rows/xmldata/AccountNumber/text()', p_xmldata::xml)) with ordinality x(n, i)
          join finaclegam f on f.foracid = trim(x.n::text)
         order by x.i;
    return next c;
end $$;

-- UpdateAccountBalByANum: each account of the XML (<rows><xmldata><CurrentBalance>..
-- <AccountNumber>..</xmldata></rows>, plain numbers as the bank gives them) takes its balance.
create or replace function updateaccountbalbyanum(v_xmldata text, v_message inout refcursor)
language plpgsql as $$
declare n int;
begin
    update accountmaster a set currentbalance = x.bal
      from (select trim((xpath('/xmldata/AccountNumber/text()', r))[1]::text) as acno,
                   ((xpath('/xmldata/CurrentBalance/text()', r))[1]::text)::numeric as bal
              from unnest(xpath('/rows/xmldata', v_xmldata::xml)) r) x
      join finaclegam f on f.foracid = x.acno
     where a.accountnumber = lms_encrypt(f.foracid);
    get diagnostics n = row_count;
    open v_message for select n || ' account balances updated' as "Message";
end $$;

-- GetAccoundDetails: the bank's address, IFSC and branch of a (plain) account number, with the
-- account's name as this application stores it.
create or replace function getaccounddetails(v_accountnumber text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select f.address_line1 as "ADDRESS_LINE1", f.address_line2 as "ADDRESS_LINE2",
               f.ifsc_code as "IFSC_CODE", f.sol_desc as "SOL_DESC", a.accountname as "AccountName"
          from finaclegam f
          left join lateral (select accountname from accountmaster m where m.accountnumber = lms_encrypt(f.foracid)
                              order by m.accountid limit 1) a on true
         where f.foracid = v_accountnumber;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Branches made from IFSC data (branchmaster belongs to db/30_customers.sql)
-- ---------------------------------------------------------------------------------------------
-- The branch of an IFSC code; a new branch when the code is unknown (the branch name and code
-- take the IFSC code along when another branch has them already).
create or replace function lms_branchfromifsc(p_ifsc text, p_bankname text, p_branchcode text,
    p_branchname text, p_correspondent text, p_address1 text, p_address2 text, p_biccode text,
    p_micrcode text, p_solid text, p_stateid int, p_cityid int, p_district text, p_isrtgs int,
    p_userid int, out branchid int, out isnew boolean)
language plpgsql as $$
declare
    nm text := coalesce(nullif(trim(p_branchname), ''), upper(p_ifsc));
    cd text := coalesce(nullif(trim(p_branchcode), ''), upper(p_ifsc));
begin
    select b.branchid into branchid from branchmaster b where upper(b.ifsccode) = upper(p_ifsc);
    isnew := branchid is null;
    if not isnew then
        return;
    end if;
    if exists (select 1 from branchmaster b where b.branchname = nm) then
        nm := nm || ' (' || upper(p_ifsc) || ')';
    end if;
    if exists (select 1 from branchmaster b where b.branchcode = cd) then
        cd := upper(p_ifsc);
    end if;
    insert into branchmaster (correspondentbank, bankname, branchname, branchcode, biccode, ifsccode,
                              micrcode, solid, address1, address2, countryid, stateid, cityid, district,
                              isrtgsenable, status, reviewstatus, createdby)
    values (p_correspondent, coalesce(nullif(p_bankname, ''), 'Bank'), nm, cd, p_biccode, upper(p_ifsc),
            p_micrcode, p_solid, p_address1, p_address2, 1, p_stateid, p_cityid, p_district,
            coalesce(p_isrtgs, 1), 1, 2, p_userid)
    returning branchmaster.branchid into branchid;
end $$;

-- VALIDATEINSERT: the branch of a verified IFSC code (made if new), with its state and district.
create or replace function validateinsert(p_bankname text, p_branchcode text, p_branchname text,
    p_ifsccode text, p_address1 text, p_state text, p_district text, p_city text, p_loggedinuser int,
    p_cursor inout refcursor)
language plpgsql as $$
declare
    st int := (select stateid from statemaster where lower(statename) = lower(trim(p_state)) order by stateid limit 1);
    b record;
begin
    select * into b from lms_branchfromifsc(p_ifsccode, p_bankname, p_branchcode, p_branchname, p_bankname,
        p_address1, null, null, null, null, st,
        (select cityid from citymaster where lower(cityname) = lower(trim(p_city)) and stateid = st limit 1),
        p_district, 1, p_loggedinuser);
    open p_cursor for
        select case when b.isnew then 'Branch saved successfully' else 'Branch already exists' end as "Message",
               br.branchid as "CurrentBranchId", coalesce(s.statename, p_state) as "State",
               coalesce(br.district, p_district) as "District", br.stateid as "StateId",
               (select d.districtlgdcode from lgddistrictcode d where lower(d.districtname) = lower(br.district)
                 order by d.districtlgdcodeid limit 1) as "DistrictId",
               br.branchname as "BranchName"
          from branchmaster br left join statemaster s on s.stateid = br.stateid
         where br.branchid = b.branchid;
end $$;

-- UDPINSERTUPDATEBRANCHMASTERFromAccount: the branch of the IFSC code an account names (made if new).
create or replace function udpinsertupdatebranchmasterfromaccount(p_branchid int, p_correspondentbank text,
    p_bankname text, p_branchcode text, p_branchname text, p_biccode text, p_ifsccode text, p_solid text,
    p_micrcode text, p_address1 text, p_address2 text, p_countryid int, p_stateid int, p_cityid int,
    p_branchstatus int, p_reviewstatus int, p_loggedinuser int, p_createdby text, p_updtedby text,
    p_isrtgsenable int, p_cursor inout refcursor)
language plpgsql as $$
declare b record;
begin
    select * into b from lms_branchfromifsc(p_ifsccode, p_bankname, p_branchcode, p_branchname,
        p_correspondentbank, p_address1, p_address2, p_biccode, p_micrcode, p_solid, nullif(p_stateid, 0),
        nullif(p_cityid, 0), null, p_isrtgsenable, p_loggedinuser);
    open p_cursor for select case when b.isnew then 'Branch saved successfully' else 'Branch already exists' end as "Message",
                             b.branchid as "CurrentBranchId";
end $$;

-- ---------------------------------------------------------------------------------------------
-- Bulk upload of accounts (UploadAccount; UploadAccountFromService hands its rows on too)
-- ---------------------------------------------------------------------------------------------
-- The upload hands its values over in plain text and the procedures store them as the rest of
-- the application does, with lms_encrypt (db/32_users.sql: clsEncr.Encrypt in SQL). Nothing here decrypts.

-- A value as stored: a plain account number (under 20 characters) is encrypted, a ciphertext kept.
create or replace function lms_storedform(p text) returns text language sql immutable as $$
    select case when p is null or p = '' or (length(p) >= 24 and length(p) % 4 = 0 and p ~ '^[A-Za-z0-9+/]+=*$')
                then p else lms_encrypt(trim(p)) end
$$;

-- The branch of a branch name (0 when none has it).
create or replace function udpisexistbranchname(v_branchname text) returns setof refcursor
language plpgsql as $$
declare c refcursor;
begin
    open c for select coalesce((select branchid from branchmaster where lower(branchname) = lower(trim(v_branchname))
                                   and isdelete = 0 order by branchid limit 1), 0) as "BranchId";
    return next c;
end $$;

-- 1 active, 2 pending authorisation, 0 inactive (or unknown).
create or replace function udpisactivebranchname(v_branchid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select coalesce((select case when reviewstatus in (1, 4, 7) then 2 when status = 1 then 1 else 0 end
                                         from branchmaster where branchid = v_branchid and isdelete = 0), 0) as status;
end $$;

-- The customer of a customer name (0 when none has it).
create or replace function udpisexistcustomername(v_customername text) returns setof refcursor
language plpgsql as $$
declare c refcursor;
begin
    open c for select coalesce((select custpkid from customermaster where lower(customername) = lower(trim(v_customername))
                                   and isdelete = 0 order by custpkid limit 1), 0) as "CustPkId";
    return next c;
end $$;

-- 1 active, 2 pending authorisation, 0 inactive (or unknown).
create or replace function udpisactivecustomername(v_customername text) returns setof refcursor
language plpgsql as $$
declare c refcursor;
begin
    open c for select coalesce((select case when reviewstatus in (1, 4, 7) then 2 when status = 1 then 1 else 0 end
                                  from customermaster where lower(customername) = lower(trim(v_customername))
                                   and isdelete = 0 order by custpkid limit 1), 0) as status;
    return next c;
end $$;

-- The text of an element of an upload row (null when absent or empty).
create or replace function lms_rowval(r xml, tag text) returns text language sql immutable as $$
    select nullif(trim((xpath('/Rows/' || tag || '/text()', r))[1]::text), '')
$$;

-- UDPUploadAccount: inserts the accounts of the XML (<UploadAccount><Rows>..</Rows></UploadAccount>)
-- as new accounts waiting for authorisation, skipping a number that exists; answers how many.
create or replace function udpuploadaccount(v_uploadaccountxml text, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    r xml;
    n int := 0;
    num text;
begin
    for r in select unnest(xpath('/UploadAccount/Rows', v_uploadaccountxml::xml)) loop
        num := lms_storedform(lms_rowval(r, 'AccountNumber'));
        continue when num is null or exists (select 1 from accountmaster where accountnumber = num);
        insert into accountmaster (accountname, accountnumber, accounttype, pfmsaccounttype, customerid, branchid,
               contactperson, mobilenumber, emailid, currentbalance, currencycode, basecurrency, foreigncurrency,
               accountdiscription, accountcode, accountaddress, dstcd, prvccd, accountstatus, reviewstatus, createdby)
        values (lms_encrypt(lms_rowval(r, 'AccountName')), num, lms_rowval(r, 'AccountType'),
               upper(lms_rowval(r, 'PFMSACCOUNTTYPE')), lms_rowval(r, 'CustomerId')::int,
               coalesce(lms_rowval(r, 'BranchId')::int, 0), lms_encrypt(lms_rowval(r, 'ContactPerson')),
               lms_encrypt(lms_rowval(r, 'MobileNumber')), lms_encrypt(lms_rowval(r, 'EmailId')),
               coalesce(lms_rowval(r, 'CurrentBalance')::numeric, 0), lms_rowval(r, 'CurrencyCode'),
               lms_rowval(r, 'BaseCurrency'), lms_rowval(r, 'ForeignCurrency'), lms_rowval(r, 'AccountDiscription'),
               lms_rowval(r, 'AccountCode'), lms_encrypt(lms_rowval(r, 'AccountAddress')), lms_rowval(r, 'DSTCD'),
               lms_rowval(r, 'PRVCCD'), 1, 1, v_userid);
        n := n + 1;
    end loop;
    open v_cursor for select n as msg;
end $$;
