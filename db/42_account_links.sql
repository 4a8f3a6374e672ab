-- Account links, sweeps, fund disbursement and TTUM files: the actions of api/AccountMasterApi
-- served by AccountLinkOrclBAL, FundDisbursementOrcBal and the CommanCls / ImportOracBAL methods
-- they call.
--
-- An account link is a tree of accounts of one customer: each relation row names an account and
-- its parent account (ParentId is the parent's AccountId, -1 for the root). The relation ids
-- (AcLinkRelationId) are handed out by the code (GetMaxAccountlinkRelationId + 1 ...) and the
-- sweep properties of a node (accountproperties, db/40_accounts.sql) hang on them.
--   accountlinkrelation.isedited 0: the saved structure; 1: the structure confirmed by
--   AccountLinkForConfirmStructure and not saved yet (GetAccountMasterLinkEdited reads it).
--   A link approved (status 2) leaves a copy of itself, refaclinkid = the link, islastapproved 1,
--   that ResetTree goes back to (GetAccountLinkIdForResetTree); copies are in no list.
-- Link statuses (accountlinkstatus): 1 pending, 2 approved, 3 rejected, 4 inactive, 5 modified,
--   6 saved, 7 / 8 sweep / reverse sweep waiting for approval, 9 / 10 sweep / reverse sweep
--   approved (ApproveReject turns the client's 5, 7, 8 into 2, 9, 10).
-- The workflow of a link (module 'A/C Link Create' or as the client names it) is the shared one
-- (approveRejectWorkflow, db/52_beneficiaries.sql); the lists hand on its steps as
-- "action:user:stage,..|status|stage it waits at|1 when the user may act".
--
-- A sweep (GetSweepAccountListBulkSweep) opens a sweepmaster row a link and a sweeptracking row a
-- child account; the code checks each, records the outcome (UpdateSweepTrackingBulk) and queues
-- the transfers (ADDTOTRANSACTIONQUEUE, transactionqueue) that the posting to the bank sends on.
-- Account numbers and names are stored encrypted (clsEncr.Encrypt, db/40_accounts.sql); this
-- area's code reads them plain (balances, queue, TTUM), so its cursors give lms_acl_plain(...).

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------
create table if not exists accountlinkstatus (
    acclinkstatusid   int primary key,
    acclinkstatusname varchar(100) not null
);

-- The transfer kind of a link (StructureId / StructorName, the sweep's StructureType).
create table if not exists accountlinkstructure (
    structureid   int primary key,
    structurename varchar(50) not null
);

create table if not exists accountlinkmaster (
    aclinkid                 serial primary key,
    customerid               int not null,
    acclinkname              varchar(200),
    newacclinkname           varchar(200),
    outputjson               text,
    acclinkstatus            int not null default 1,
    acclinkcomments          text,
    prioritynumber           int not null default 0,
    structureid              int,
    sweepexecutionapproval   int not null default 0,
    sweepapprovalrequestedby int not null default 0,
    sweepstatus              int,
    refaclinkid              int,             -- a copy of the last approved state of this link
    islastapproved           int not null default 0,
    isdelete                 int not null default 0,
    createdby                int,
    createddate              timestamp not null default localtimestamp,
    updatedby                int,
    updateddate              timestamp
);
create index if not exists accountlinkmaster_customer_idx on accountlinkmaster (customerid);

create table if not exists accountlinkrelation (
    id               serial primary key,
    aclinkid         int not null,
    aclinkrelationid int not null,
    accountid        int not null,
    parentid         int not null default -1,
    blockid          int,
    isedited         int not null default 0
);
create index if not exists accountlinkrelation_link_idx on accountlinkrelation (aclinkid, isedited);

-- The header of a confirmed structure not saved yet (AccountLinkForConfirmStructure).
create table if not exists accountlinkedited (
    aclinkid        int primary key,
    acclinkname     varchar(200),
    outputjson      text,
    acclinkstatus   int,
    acclinkcomments text,
    prioritynumber  int not null default 0,
    updatedby       int,
    updateddate     timestamp not null default localtimestamp
);

alter table accountproperties add column if not exists updatedby int;
alter table accountproperties add column if not exists updateddate timestamp;

-- One sweep run of a link.
create table if not exists sweepmaster (
    sweepid        serial primary key,
    aclinkid       int not null,
    isreversesweep int not null default 0,
    triggerpoint   varchar(50),
    frequency      varchar(50),
    ismanual       int not null default 0,
    createdby      int,
    createddate    timestamp not null default localtimestamp
);

-- One transfer of a sweep: transactionstatus P checked, F failed, Q queued; sweepmessage the
-- code's message number (269 queued, 24 refused).
create table if not exists sweeptracking (
    transactionid         serial primary key,
    sweepid               int not null,
    aclinkid              int not null,
    aclinkrelationid      int,
    fromaccountid         int,
    toaccountid           int,
    sweepmethod           varchar(100),
    isnegative            int not null default 0,
    structuretype         varchar(5),
    errormessage          varchar(500),
    transactionstatus     varchar(5),
    postingstatus         varchar(5),
    rejectresondesc       varchar(500),
    rejectresoncode       varchar(50),
    stanid                varchar(50),
    finfromacafterbalance numeric(20, 2),
    fintoacafterbalance   numeric(20, 2),
    lmsfromacafterbalance numeric(20, 2),
    lmstoacafterbalance   numeric(20, 2),
    refno                 varchar(50),
    balancetransfer       numeric(20, 2),
    batchid               bigint,
    sweepmessage          int,
    isreversesweep        int not null default 0,
    createdby             int,
    createddate           timestamp not null default localtimestamp,
    updateddate           timestamp
);
create index if not exists sweeptracking_sweep_idx on sweeptracking (sweepid);

-- Links handed to the sweep service for a trigger point (AddSweepListToServiceTable).
create table if not exists sweepservicelist (
    id           serial primary key,
    aclinkid     int not null,
    triggerpoint varchar(50),
    status       varchar(5) not null default 'N',   -- N new, D done
    createddate  timestamp not null default localtimestamp
);

-- The transfers waiting for the posting to the bank (CommanCls.InsertIntoTransactionQueue).
create table if not exists transactionqueue (
    transactionqueueid          bigserial primary key,
    debitacctno                 varchar(50),
    creditacctno                varchar(50),
    refno                       varchar(50),
    txnamount                   numeric(20, 2),
    transparticular             varchar(200),
    tranremarks                 varchar(200),
    remarks                     varchar(500),
    tranid                      varchar(50),
    debitifsc                   varchar(20),
    creditifsc                  varchar(20),
    debitaccname                varchar(200),
    creditaccname               varchar(200),
    creditacccode               varchar(50),
    creditaccaddress            varchar(500),
    creditaccemailid            varchar(200),
    transactionmode             varchar(20),
    debitaccmobile              varchar(20),
    creditaccmobile             varchar(20),
    mmid                        varchar(20),
    batchid                     varchar(50),
    status                      varchar(5) not null default 'I',
    postingstatus               varchar(5),
    solid                       varchar(20),
    creditsolid                 varchar(20),
    modulename                  varchar(100),
    debitaccountcurrentbalance  numeric(20, 2) not null default 0,
    debitisnotionalpoolaccount  varchar(2),
    creditisnotionalpoolaccount varchar(2),
    debitnotionalaccountnumber  varchar(50),
    creditnotionalaccountnumber varchar(50),
    tdsmatchid                  varchar(50),
    istds                       varchar(5),
    createddate                 timestamp not null default localtimestamp,
    updateddate                 timestamp
);
create index if not exists transactionqueue_status_idx on transactionqueue (status);

-- Fund disbursements (indents): a transfer from one account of a customer to another, approved
-- through the workflow 'Fund Disbursment' and then queued (fnFundTransfer).
create table if not exists indentmaster (
    indentid             serial primary key,
    customerid           int,
    schemeid             int,
    fromaccountid        int,
    toaccountid          int,
    fromaccounttype      varchar(50),
    toaccounttype        varchar(50),
    amount               numeric(20, 2) not null default 0,
    requesteddate        varchar(20),
    requestedtime        varchar(20),
    uploadedinvoice      bytea,
    comment1             varchar(500),
    comment2             varchar(500),
    transfertype         int not null default 1,    -- 1 fund transfer, 2 NEFT, 3 RTGS, 4 IMPS
    status               int not null default 1,    -- 1 pending, 2 approved, 3 approved and sent, 4 rejected
    workflowstagename    varchar(100),
    isfailed             int not null default 0,
    creditstatus         varchar(50),
    postingstatus        varchar(50),
    stanid               varchar(50),
    transactiontype      varchar(5),
    batchid              varchar(50),
    refno                varchar(50),
    tranid               varchar(50),
    isdelete             int not null default 0,
    createdby            int,
    createddate          timestamp not null default localtimestamp,
    updatedby            int,
    updateddate          timestamp
);

create table if not exists indentstatus (
    id             serial primary key,
    indentid       int not null,
    statusid       int,
    statusbyuserid int,
    createddate    timestamp not null default localtimestamp
);

-- ---------------------------------------------------------------------------------------------
-- Seeds: lookups
-- ---------------------------------------------------------------------------------------------
insert into accountlinkstatus (acclinkstatusid, acclinkstatusname) values
    (1, 'Pending'), (2, 'Approved'), (3, 'Rejected'), (4, 'Inactive'), (5, 'Modified'), (6, 'Saved'),
    (7, 'Sweep Approval Pending'), (8, 'Reverse Sweep Approval Pending'), (9, 'Sweep Approved'),
    (10, 'Reverse Sweep Approved')
on conflict do nothing;

insert into accountlinkstructure (structureid, structurename) values
    (1, 'Fund Transfer'), (2, 'NEFT'), (3, 'RTGS'), (4, 'IMPS')
on conflict do nothing;

-- ---------------------------------------------------------------------------------------------
-- Helpers
-- ---------------------------------------------------------------------------------------------
-- The plain text of a value stored with clsEncr.Encrypt (lms_encrypt); the value itself when it
-- is not such a ciphertext.
create or replace function lms_acl_plain(p text) returns text language plpgsql stable as $$
declare
    b bytea;
    r text := '';
    i int;
begin
    if p is null or p = '' then return p; end if;
    select decrypt_iv(decode(p, 'base64'), substring(keyiv from 1 for 32), substring(keyiv from 33 for 16), 'aes-cbc/pad:pkcs')
      into b from lms_storedvaluekey where id = 1;
    if b is null or length(b) % 2 <> 0 then return p; end if;
    for i in 0 .. length(b) / 2 - 1 loop
        r := r || chr(get_byte(b, 2 * i) + 256 * get_byte(b, 2 * i + 1));
    end loop;
    return r;
exception when others then
    return p;
end $$;

-- The ids of <rows><AcLinkIdList><AcLinkId>..</AcLinkId></AcLinkIdList></rows> (GetAcLinkXmlPath).
create or replace function lms_acl_ids(p_xml text) returns int[] language sql immutable as $$
    select coalesce(array_agg(lms_int(x::text)) filter (where lms_int(x::text) > 0), '{}')
      from unnest(xpath('/rows/AcLinkIdList/AcLinkId/text()', coalesce(nullif(p_xml, ''), '<rows/>')::xml)) x
$$;

-- One text field of an <xmldata> row.
create or replace function lms_acl_val(r xml, tag text) returns text language sql immutable as $$
    select nullif(trim((xpath('/xmldata/' || tag || '/text()', r))[1]::text), '')
$$;

-- The workflow steps of a link as the lists read them; '' when the workflow has not started.
create or replace function lms_acl_path(p_module text, p_key bigint, p_userid int) returns text
language plpgsql stable as $$
declare
    v_path text;
begin
    v_path := lms_wf_path(p_module, p_key, null, p_userid);
    if v_path = '' then return ''; end if;
    return split_part(v_path, '|', 1) || '|'
        || coalesce((select w.workflowstagename from workflowrecordstatus w
                      where w.modulename = p_module and w.moduleprimarykey = p_key), '') || '|'
        || split_part(v_path, '|', 3) || '|' || split_part(v_path, '|', 4);
end $$;

-- The relations of <rows><AccountLinkRelation><AccountId/><ParentId/><BlockId/><AcLinkRelationId/>..</rows>
-- replace the link's saved (p_edited 0) or confirmed (1) structure.
create or replace function lms_acl_setrelations(p_aclinkid int, p_xml text, p_edited int) returns void
language plpgsql as $$
begin
    delete from accountlinkrelation where aclinkid = p_aclinkid and isedited = p_edited;
    insert into accountlinkrelation (aclinkid, aclinkrelationid, accountid, parentid, blockid, isedited)
    select p_aclinkid, x.relid, x.accountid, coalesce(x.parentid, -1), x.blockid, p_edited
      from xmltable('/rows/AccountLinkRelation' passing xmlparse(document coalesce(nullif(p_xml, ''), '<rows/>'))
                    columns accountid int path 'AccountId', parentid int path 'ParentId',
                            blockid int path 'BlockId', relid int path 'AcLinkRelationId') x
     where x.accountid is not null;
end $$;

-- Keeps a copy of the link as it is now, as its last approved state.
create or replace function lms_acl_snapshot(p_aclinkid int) returns void language plpgsql as $$
declare
    v_copy int;
begin
    delete from accountlinkrelation where aclinkid in (select aclinkid from accountlinkmaster where refaclinkid = p_aclinkid);
    delete from accountlinkmaster where refaclinkid = p_aclinkid;
    insert into accountlinkmaster (customerid, acclinkname, newacclinkname, outputjson, acclinkstatus, acclinkcomments,
                                   prioritynumber, structureid, sweepexecutionapproval, sweepapprovalrequestedby,
                                   sweepstatus, refaclinkid, islastapproved, createdby, createddate, updatedby, updateddate)
    select customerid, acclinkname, newacclinkname, outputjson, 2, acclinkcomments, prioritynumber, structureid,
           sweepexecutionapproval, sweepapprovalrequestedby, sweepstatus, aclinkid, 1, createdby, createddate,
           updatedby, updateddate
      from accountlinkmaster where aclinkid = p_aclinkid
    returning aclinkid into v_copy;
    insert into accountlinkrelation (aclinkid, aclinkrelationid, accountid, parentid, blockid, isedited)
    select v_copy, aclinkrelationid, accountid, parentid, blockid, 0
      from accountlinkrelation where aclinkid = p_aclinkid and isedited = 0;
end $$;

-- The header row of a link (GetAccountMasterLink and its edited form).
create or replace function lms_acl_header(p_aclinkid int, p_userid int, p_module text, p_edited boolean)
returns table ("AclinkId" int, "CustomerId" int, "CustomerName" text, "OutputJson" text, "Acclinkname" text,
               "AcclinkStatus" int, "AccLinkComments" text, "CreatedBy" text, "CreatedDate" text, "UpdatedBy" text,
               "UpdatedDate" text, "PriorityNumber" int, "CreatedById" int, "updatedById" int,
               "SWEEPEXECUTIONAPPROVAL" int, newacclinkname text, "SweepApprovalRequestedBy" int, "SweepStatus" int,
               actionuserids text)
language sql stable as $$
    select l.aclinkid, l.customerid, c.customername::text,
           case when p_edited and e.aclinkid is not null then e.outputjson else l.outputjson end,
           (case when p_edited and e.aclinkid is not null then e.acclinkname else l.acclinkname end)::text,
           case when p_edited and e.aclinkid is not null then coalesce(e.acclinkstatus, l.acclinkstatus) else l.acclinkstatus end,
           case when p_edited and e.aclinkid is not null then e.acclinkcomments else l.acclinkcomments end,
           lms_acl_plain(cu.firstname), to_char(l.createddate, 'DD-MM-YYYY HH:MI AM'),
           lms_acl_plain(uu.firstname), to_char(l.updateddate, 'DD-MM-YYYY HH:MI AM'),
           case when p_edited and e.aclinkid is not null then e.prioritynumber else l.prioritynumber end,
           coalesce(l.createdby, 0), coalesce(l.updatedby, 0), l.sweepexecutionapproval, l.newacclinkname::text,
           l.sweepapprovalrequestedby, coalesce(l.sweepstatus, 0),
           lms_acl_path(p_module, l.aclinkid, p_userid)
      from accountlinkmaster l
      left join accountlinkedited e on e.aclinkid = l.aclinkid
      left join customermaster c on c.custpkid = l.customerid
      left join usermaster cu on cu.userid = l.createdby
      left join usermaster uu on uu.userid = l.updatedby
     where l.aclinkid = p_aclinkid and l.isdelete = 0
$$;

-- The relation rows of a link with their accounts.
create or replace function lms_acl_nodes(p_aclinkid int, p_edited int)
returns table ("AcLinkRelationId" int, "AcLinkId" int, "AccountId" int, "ParentId" int, "AccountNumber" text,
               "CurrentBalance" numeric, "Limit" numeric, "Utilized" numeric, accountstatus int,
               "ISNOTIONALPOOLACCOUNT" int, "ACCOUNTNAME" text, "BANKNAME" text, "BlockId" int)
language sql stable as $$
    select r.aclinkrelationid, r.aclinkid, r.accountid, r.parentid, lms_acl_plain(a.accountnumber),
           coalesce(a.currentbalance, 0), null::numeric, null::numeric, coalesce(a.accountstatus, 0),
           case when a.accounttype = 'VirtualAccount' then 1 else 0 end, lms_acl_plain(a.accountname),
           coalesce(b.bankname, a.bankname)::text, r.blockid
      from accountlinkrelation r
      left join accountmaster a on a.accountid = r.accountid
      left join branchmaster b on b.branchid = a.branchid
     where r.aclinkid = p_aclinkid and r.isedited = p_edited
     order by r.aclinkrelationid
$$;

-- ---------------------------------------------------------------------------------------------
-- Lookups
-- ---------------------------------------------------------------------------------------------
create or replace function udpgetaccountlinkstatus(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select acclinkstatusid as "AccLinkStatusId", acclinkstatusname as "AccLinkStatusName"
                        from accountlinkstatus order by acclinkstatusid;
end $$;

-- The sweep method of the site configuration (db/25_config.sql) with its BOD / EOD execution types.
create or replace function udpgetsweepnamefromsiteconfiguration(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select sweepmethod, bodsweepexecutiontype as "BODSWEEPEXECUTIONTYPE", eodsweepexecutiontype as "EODSWEEPEXECUTIONTYPE"
          from siteconfiguration order by siteconfid;
end $$;

-- ---------------------------------------------------------------------------------------------
-- The accounts a link can hold (whether a link holds an account: UDPISACCOUNTUsedINAccountLinkMaster,
-- db/40_accounts.sql)
-- ---------------------------------------------------------------------------------------------
-- The approved accounts of the customer (all customers for 0), then the account types among them.
create or replace function getaccountsforaccountlink(p_userid int, p_customerid int, cur inout refcursor,
                                                     cur2 inout refcursor) language plpgsql as $$
begin
    open cur for
        select a.accountid as "AccountId", lms_acl_plain(a.accountname) as "AccountName",
               lms_acl_plain(a.accountnumber) as "AccountNumber", a.accounttype as "AccountType",
               b.branchname as "BranchName", case when a.accountstatus = 1 then 'True' else 'False' end as "AccountStatus",
               a.currencycode as "CurrencyCode", a.basecurrency as "BaseCurrency", a.foreigncurrency as "ForeignCurrency",
               a.currentbalance as "CurrentBalance", null::numeric as "Limit", null::numeric as "Utilized",
               a.accountdiscription as "AccountDiscription", b.branchcode as "BranchCode",
               c.corporationcode as "CorporationCode", a.customerid as "CustomerId",
               a.currentbalance < 0 as "IsNegative", c.status::text as "CustomerStatus",
               coalesce(b.bankname, a.bankname) as "BankName", b.ifsccode as "IFSCCode",
               coalesce(b.isrtgsenable, 0) as "ISRTGSENABLE",
               case when a.accounttype = 'VirtualAccount' then 1 else 0 end as "ISNOTIONALPOOLACCOUNT",
               case when coalesce(a.mappedaccountid, 0) > 0 then 1 else 0 end as "IsNotionalMapped",
               a.users as "USERS"
          from accountmaster a
          left join customermaster c on c.custpkid = a.customerid
          left join branchmaster b on b.branchid = a.branchid
         where (coalesce(p_customerid, 0) = 0 or a.customerid = p_customerid)
           and a.reviewstatus in (2, 5, 6, 8, 9)
         order by a.accountid;
    open cur2 for
        select distinct a.customerid as "CustomerId", t.atvalue as "AccountTypeValue", t.atname as "AccountTypeName"
          from accountmaster a join accounttypemaster t on t.atvalue = a.accounttype
         where (coalesce(p_customerid, 0) = 0 or a.customerid = p_customerid)
           and a.reviewstatus in (2, 5, 6, 8, 9)
         order by 1, 2;
end $$;

-- 1 when another live link of the customer (of any customer for 0) has the name.
create or replace function udpisaccountlinknameinused(v_accountlinkname text, v_acclinkid int, v_customerid int,
                                                      v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select case when exists (select 1 from accountlinkmaster l
                                  where lower(trim(l.acclinkname)) = lower(trim(v_accountlinkname))
                                    and l.aclinkid <> coalesce(v_acclinkid, 0) and l.isdelete = 0 and l.refaclinkid is null
                                    and (coalesce(v_customerid, 0) = 0 or l.customerid = v_customerid))
                    then 1 else 0 end as "IsUsed";
end $$;

create or replace function getmaxaccountlinkrelationid(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select coalesce(max(aclinkrelationid), 0) as "MaxAcLinkRelationId" from accountlinkrelation;
end $$;

create or replace function getmaxaccountlinkprirority(v_customerid int, cur2 inout refcursor) language plpgsql as $$
begin
    open cur2 for select coalesce(max(prioritynumber), 0) as "MaxPriority" from accountlinkmaster
                   where customerid = v_customerid and isdelete = 0 and refaclinkid is null;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Save, view, list, delete
-- ---------------------------------------------------------------------------------------------
-- Inserts (p_AclinkId 0) or updates a link with its structure; a name in use by another link of
-- the customer is refused (AcLinkId 0).
create or replace function addupdateaccountlinkmaster(p_aclinkid int, p_customerid int, p_outputjson text,
    p_accountlinkname text, p_accountstatus int, p_comments text, p_xmldata text, p_userid int,
    p_structureid int, p_prioritynumber int, v_cursor inout refcursor) language plpgsql as $$
declare
    v_id int := coalesce(p_aclinkid, 0);
    v_msg text;
begin
    if coalesce(trim(p_accountlinkname), '') = '' then
        open v_cursor for select 'Account Link Name is required.' as "Message", v_id as "AcLinkId";
        return;
    end if;
    if exists (select 1 from accountlinkmaster l where lower(trim(l.acclinkname)) = lower(trim(p_accountlinkname))
                  and l.aclinkid <> v_id and l.customerid = p_customerid and l.isdelete = 0 and l.refaclinkid is null) then
        open v_cursor for select 'Account Link Name already exists.' as "Message", v_id as "AcLinkId";
        return;
    end if;
    if v_id = 0 or not exists (select 1 from accountlinkmaster where aclinkid = v_id and isdelete = 0) then
        insert into accountlinkmaster (customerid, acclinkname, outputjson, acclinkstatus, acclinkcomments, prioritynumber,
                                       structureid, createdby)
        values (p_customerid, trim(p_accountlinkname), p_outputjson, coalesce(nullif(p_accountstatus, 0), 1), p_comments,
                coalesce(p_prioritynumber, 0), p_structureid, p_userid)
        returning aclinkid into v_id;
        v_msg := 'Account link saved successfully.';
    else
        update accountlinkmaster
           set newacclinkname = case when acclinkname is distinct from trim(p_accountlinkname) then acclinkname end,
               acclinkname = trim(p_accountlinkname), outputjson = p_outputjson,
               acclinkstatus = coalesce(nullif(p_accountstatus, 0), acclinkstatus), acclinkcomments = p_comments,
               prioritynumber = coalesce(p_prioritynumber, prioritynumber), structureid = coalesce(p_structureid, structureid),
               updatedby = p_userid, updateddate = localtimestamp
         where aclinkid = v_id;
        v_msg := 'Account link updated successfully.';
    end if;
    perform lms_acl_setrelations(v_id, p_xmldata, 0);
    delete from accountlinkrelation where aclinkid = v_id and isedited = 1;
    delete from accountlinkedited where aclinkid = v_id;
    open v_cursor for select v_msg as "Message", v_id as "AcLinkId";
end $$;

-- Keeps a confirmed structure apart from the saved one (a new link is made, status 6 saved).
create or replace function addupdateaccountlinkmasterforconfirmstructure(p_aclinkid int, p_customerid int,
    p_outputjson text, p_accountlinkname text, p_accountstatus int, p_comments text, p_xmldata text, p_userid int,
    p_prioritynumber int, v_cursor inout refcursor) language plpgsql as $$
declare
    v_id int := coalesce(p_aclinkid, 0);
begin
    if v_id = 0 or not exists (select 1 from accountlinkmaster where aclinkid = v_id and isdelete = 0) then
        insert into accountlinkmaster (customerid, acclinkname, outputjson, acclinkstatus, acclinkcomments, prioritynumber, createdby)
        values (p_customerid, trim(p_accountlinkname), p_outputjson, 6, p_comments, coalesce(p_prioritynumber, 0), p_userid)
        returning aclinkid into v_id;
    end if;
    insert into accountlinkedited (aclinkid, acclinkname, outputjson, acclinkstatus, acclinkcomments, prioritynumber, updatedby)
    values (v_id, trim(p_accountlinkname), p_outputjson, nullif(p_accountstatus, 0), p_comments, coalesce(p_prioritynumber, 0), p_userid)
    on conflict (aclinkid) do update
       set acclinkname = excluded.acclinkname, outputjson = excluded.outputjson, acclinkstatus = excluded.acclinkstatus,
           acclinkcomments = excluded.acclinkcomments, prioritynumber = excluded.prioritynumber,
           updatedby = excluded.updatedby, updateddate = localtimestamp;
    perform lms_acl_setrelations(v_id, p_xmldata, 1);
    open v_cursor for select 'Account link structure confirmed.' as "Message", v_id as "AcLinkId";
end $$;

create or replace function getaccountmasterlink(p_aclinkid int, p_userid int, p_workflowmodule text,
                                                cur inout refcursor, cur2 inout refcursor) language plpgsql as $$
begin
    open cur for select * from lms_acl_header(p_aclinkid, p_userid, p_workflowmodule, false);
    open cur2 for select * from lms_acl_nodes(p_aclinkid, 0)
                   where exists (select 1 from accountlinkmaster where aclinkid = p_aclinkid and isdelete = 0);
end $$;

-- The confirmed structure not saved yet; no relation rows when there is none.
create or replace function getaccountmasterlinkedited(p_aclinkid int, p_userid int, p_workflowmodule text,
                                                      cur inout refcursor, cur2 inout refcursor) language plpgsql as $$
begin
    open cur for select * from lms_acl_header(p_aclinkid, p_userid, p_workflowmodule, true);
    open cur2 for select * from lms_acl_nodes(p_aclinkid, 1)
                   where exists (select 1 from accountlinkmaster where aclinkid = p_aclinkid and isdelete = 0);
end $$;

-- The live links the user may see (all for an administrator, else those of the user's customer),
-- newest first.
create or replace function udpgetaccountlinkingmaster(p_userid int, p_modulename text, cur inout refcursor)
language plpgsql as $$
begin
    open cur for
        select l.aclinkid as "AclinkId", l.acclinkname as "Acclinkname", l.acclinkstatus as "AcclinkStatus",
               l.customerid as "custPKId", c.customername as "CustomerName", s.structurename as "StructorName",
               l.prioritynumber as "Priority", lms_acl_plain(cu.firstname) as "FirstName",
               coalesce(l.updateddate, l.createddate) as sortdate, c.status as "CustomerStatus",
               coalesce(l.createdby, 0) as "CreatedBy", st.acclinkstatusname as "ACCLINKSTATUSNAME",
               l.sweepexecutionapproval as "SWEEPEXECUTIONAPPROVAL",
               l.sweepapprovalrequestedby as "SweepApprovalRequestedBy",
               (select max(r.aclinkid) from accountlinkmaster r where r.refaclinkid = l.aclinkid) as "RefAclinkId",
               case when l.acclinkstatus = 2 and not exists (select 1 from accountlinkedited e where e.aclinkid = l.aclinkid)
                    then 1 else 0 end as "IsLastApproved",
               l.sweepstatus as "SweepStatus", lms_acl_path(p_modulename, l.aclinkid, p_userid) as actionuserids
          from accountlinkmaster l
          left join customermaster c on c.custpkid = l.customerid
          left join accountlinkstructure s on s.structureid = l.structureid
          left join accountlinkstatus st on st.acclinkstatusid = l.acclinkstatus
          left join usermaster cu on cu.userid = l.createdby
          left join usermaster me on me.userid = p_userid
         where l.isdelete = 0 and l.refaclinkid is null
           and (coalesce(me.bankcorpuser, 0) = 0 or l.customerid = me.bankcorpuser)
         order by sortdate desc, l.aclinkid desc;
end $$;

create or replace function deleteaccountlinkbyid(v_acclinkid int, v_loggedinuser int, v_cursor inout refcursor)
language plpgsql as $$
begin
    update accountlinkmaster set isdelete = 1, updatedby = v_loggedinuser, updateddate = localtimestamp
     where (aclinkid = v_acclinkid or refaclinkid = v_acclinkid) and isdelete = 0;
    if found then
        -- the accounts are free again (UDPISACCOUNTUsedINAccountLinkMaster, db/40_accounts.sql)
        delete from accountlinkrelation where aclinkid in (select aclinkid from accountlinkmaster
                                                            where aclinkid = v_acclinkid or refaclinkid = v_acclinkid);
        open v_cursor for select 'Account link deleted successfully.' as "Message";
    else
        open v_cursor for select 'Account link not found.' as "Message";
    end if;
end $$;

-- The copy of the link's last approved state; 0 when it has none.
create or replace function getaccountlinkidforresettree(p_aclinkid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select coalesce((select max(aclinkid) from accountlinkmaster
                                        where refaclinkid = p_aclinkid and islastapproved = 1 and isdelete = 0), 0) as "AcLinkId";
end $$;

-- Status and sweep status of a link (sweep 7 / 8: its execution waits for approval).
drop function if exists updateaccountlinkmaster(int, int, int, int, refcursor);
create or replace function updateaccountlinkmaster(v_aclinkid int, v_accountstatus int, v_userid int,
                                                   v_accountsweepstatus int) returns void
language plpgsql as $$
begin
    update accountlinkmaster
       set acclinkstatus = coalesce(v_accountstatus, acclinkstatus), sweepstatus = v_accountsweepstatus,
           sweepexecutionapproval = case when v_accountsweepstatus in (7, 8) then 1 else 0 end,
           sweepapprovalrequestedby = case when v_accountsweepstatus in (7, 8) then coalesce(v_userid, 0)
                                           else sweepapprovalrequestedby end,
           updatedby = v_userid, updateddate = localtimestamp
     where aclinkid = v_aclinkid and isdelete = 0;
    if coalesce(v_accountstatus, 0) = 2 and found then
        perform lms_acl_snapshot(v_aclinkid);
    end if;
end $$;

-- The status a workflow step gives a link (2 approved keeps a copy for ResetTree).
drop function if exists updateaccountlinkmastertree(int, int, int, refcursor);
create or replace function updateaccountlinkmastertree(v_aclinkid int, v_accountstatus int, v_userid int) returns void
language plpgsql as $$
begin
    update accountlinkmaster set acclinkstatus = v_accountstatus, updatedby = v_userid, updateddate = localtimestamp
     where aclinkid = v_aclinkid and isdelete = 0;
    if v_accountstatus = 2 and found then
        perform lms_acl_snapshot(v_aclinkid);
    end if;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Sweep properties of the nodes
-- ---------------------------------------------------------------------------------------------
create or replace function addupdateaccountproperties(p_acpropertyid int, p_aclinkrelationid int, p_accounttype text,
    p_fixedsweepamount numeric, p_targetbalanceamount numeric, p_sweepmethod text, p_frequency text,
    p_frequencyday text, p_frequencytime text, p_sweeppriority int, p_sweepdirection text, p_reversesweep int,
    p_reversesweepfrequency text, p_reversefrequencyday text, p_triggerpoint text, p_transferlimitpercentage int,
    p_transferlimitvalue int, p_maximumamtdeficit int, p_maximumtransferfromparent int,
    p_minimumtransferfromparent int, p_abovesurplusfromchild int, p_sweepstatus int, p_fixedsweeppercentamt numeric,
    p_userid int, p_structureid int, v_cursor inout refcursor) language plpgsql as $$
declare
    v_id int := coalesce(p_acpropertyid, 0);
    v_account int := (select accountid from accountlinkrelation where aclinkrelationid = p_aclinkrelationid
                       order by isedited, id desc limit 1);
    v_msg text;
begin
    if v_id = 0 then
        v_id := coalesce((select acpropertyid from accountproperties where aclinkrelationid = p_aclinkrelationid
                           order by acpropertyid desc limit 1), 0);
    end if;
    if v_id = 0 or not exists (select 1 from accountproperties where acpropertyid = v_id) then
        insert into accountproperties (aclinkrelationid, accountid, createdby)
        values (p_aclinkrelationid, v_account, p_userid) returning acpropertyid into v_id;
        v_msg := 'Account properties saved successfully.';
    else
        v_msg := 'Account properties updated successfully.';
    end if;
    update accountproperties
       set aclinkrelationid = p_aclinkrelationid, accountid = coalesce(v_account, accountid), accounttype = p_accounttype,
           fixedsweepamount = coalesce(p_fixedsweepamount, 0), targetbalanceamount = coalesce(p_targetbalanceamount, 0),
           sweepmethod = p_sweepmethod, frequency = p_frequency, frequencyday = p_frequencyday,
           frequencytime = p_frequencytime, sweeppriority = coalesce(p_sweeppriority, 0), sweepdirection = p_sweepdirection,
           reversesweep = coalesce(p_reversesweep, 0), reversesweepfrequency = p_reversesweepfrequency,
           reversefrequencyday = p_reversefrequencyday, triggerpoint = p_triggerpoint,
           transferlimitpercentage = coalesce(p_transferlimitpercentage, 0), transferlimitvalue = coalesce(p_transferlimitvalue, 0),
           maximumamtdeficit = coalesce(p_maximumamtdeficit, 0), maximumtransferfromparent = coalesce(p_maximumtransferfromparent, 0),
           minimumtransferfromparent = coalesce(p_minimumtransferfromparent, 0),
           abovesurplusfromchild = coalesce(p_abovesurplusfromchild, 0), sweepstatus = coalesce(p_sweepstatus, 0),
           fixedsweeppercentamt = coalesce(p_fixedsweeppercentamt, 0), structureid = p_structureid,
           updatedby = p_userid, updateddate = localtimestamp
     where acpropertyid = v_id;
    open v_cursor for select v_msg as "Message", v_id as "acPropertyID";
end $$;

-- The properties of the nodes of the customer's links (saved structure, or confirmed one).
create or replace function lms_acl_properties(p_customerid int, p_edited int)
returns table ("AcPropertyId" int, "AcLinkRelationId" int, "AccountType" text, "SweepMethod" text,
               "FixedSweepAmount" numeric, "TargetBalanceAmount" numeric, "Frequency" text, "FrequencyDay" text,
               "FrequencyTime" text, "SweepPriority" int, "SweepDirection" text, "ReverseSweep" int,
               "ReverseSweepFrequency" text, "ReverseFrequencyDay" text, "TriggerPoint" text,
               "TransferLimitPercentage" int, "TransferLimitValue" int, "MaximumAmtDeficit" int,
               "MaximumTransferFromParent" int, "MinimumTransferFromParent" int, "AboveSurplusFromChild" int,
               "SweepStatus" int, "fixedSweepPercentAmt" numeric, "StructureId" int)
language sql stable as $$
    select p.acpropertyid, p.aclinkrelationid, p.accounttype::text, p.sweepmethod::text, p.fixedsweepamount,
           p.targetbalanceamount, p.frequency::text, p.frequencyday::text, p.frequencytime::text, p.sweeppriority,
           p.sweepdirection::text, p.reversesweep, p.reversesweepfrequency::text, p.reversefrequencyday::text,
           p.triggerpoint::text, p.transferlimitpercentage, p.transferlimitvalue, p.maximumamtdeficit,
           p.maximumtransferfromparent, p.minimumtransferfromparent, p.abovesurplusfromchild, p.sweepstatus,
           p.fixedsweeppercentamt, coalesce(p.structureid, 0)
      from accountproperties p
     where p.aclinkrelationid in (select r.aclinkrelationid from accountlinkrelation r
                                    join accountlinkmaster l on l.aclinkid = r.aclinkid
                                   where l.customerid = p_customerid and l.isdelete = 0 and l.refaclinkid is null
                                     and r.isedited = p_edited)
     order by p.aclinkrelationid, p.acpropertyid
$$;

create or replace function getallaccountproperties(p_customerid int, cur inout refcursor) language plpgsql as $$
begin
    open cur for select * from lms_acl_properties(p_customerid, 0);
end $$;

create or replace function getallaccountpropertiesedited(p_customerid int, cur inout refcursor) language plpgsql as $$
begin
    open cur for select * from lms_acl_properties(p_customerid, 1);
end $$;

-- ---------------------------------------------------------------------------------------------
-- Sweeps
-- ---------------------------------------------------------------------------------------------
alter table sweeptracking add column if not exists reversedtransactionid int;   -- the sweep a reverse sweep undoes

-- The account side of a sweep row: 1 active, 0 inactive, 2 pending (never approved).
create or replace function lms_acl_active(a accountmaster) returns int language sql immutable as $$
    select case when a.accountid is null then 0 when a.reviewstatus in (1, 3) then 2
                when a.accountstatus = 1 then 1 else 0 end
$$;

-- The links a sweep runs over: p_aclinkid, else the listed ones; live and approved.
create or replace function lms_acl_sweeplinks(p_aclinkid int, p_ids int[]) returns setof int language sql stable as $$
    select l.aclinkid from accountlinkmaster l
     where l.isdelete = 0 and l.refaclinkid is null and l.acclinkstatus in (2, 9, 10)
       and (case when coalesce(p_aclinkid, 0) > 0 then l.aclinkid = p_aclinkid else l.aclinkid = any(p_ids) end)
$$;

-- The rows of sweep tracking with everything the sweep code reads of both accounts.
create or replace function lms_acl_sweeprows(p_ids int[], p_userid int)
returns table ("AcLinkId" int, "AcLinkRelationId" int, "AccountId" int, "ParentId" int, "SweepPriority" int,
               "SweepMethod" text, "ReverseSweep" int, "CurrentBalance" numeric, "FixedSweepAmount" numeric,
               "TargetBalanceAmount" numeric, "SweepDirection" text, "SweepStatus" int, "AccountIsActive" int,
               "ParentAccountIsActive" int, "CustomerStatus" int, "FixedSweepPercentAmount" numeric,
               "AccountNumber" text, "ParentAccountNumber" text, "SweepId" int, "RefrenceNumber" text,
               "IFSCCode" text, "ParentIFSCCode" text, "AcccountName" text, "ParentAcName" text,
               "StructureType" text, "BankName" text, "ParentBankName" text, "TransactionId" int, "IsHoliday" int,
               usertransactionlimit numeric, "MobileNumber" text, "IsAccountNotionalPool" int,
               "ChildMappedAccountNumber" text, "ChildMappedAccountIFSCCode" text, "IsParentAccountNotionalPool" int,
               "ParentMappedAccountNumber" text, "ChildMappedAccountName" text, "ParentMappedAccountName" text,
               childsolid text, parentsolid text, "parentEMAILID" text, "parentMOBILENUMBER" text,
               "parentACCOUNTCODE" text, "parentACCOUNTADDRESS" text, "childEMAILID" text, "childMOBILENUMBER" text,
               "childACCOUNTCODE" text, "childACCOUNTADDRESS" text, "BalanceTransfer" numeric, "IsOverdraft" int,
               "IsSweepFail" int, "AccountRelationId" int)
language sql stable as $$
    select t.aclinkid, t.aclinkrelationid, r.accountid, r.parentid, coalesce(p.sweeppriority, 0),
           coalesce(p.sweepmethod, ''), coalesce(p.reversesweep, 0), coalesce(a.currentbalance, 0),
           coalesce(p.fixedsweepamount, 0), coalesce(p.targetbalanceamount, 0), coalesce(p.sweepdirection, ''),
           coalesce(p.sweepstatus, 0), lms_acl_active(a), lms_acl_active(pa),
           case when c.status = 1 then 1 else 0 end, coalesce(p.fixedsweeppercentamt, 0),
           lms_acl_plain(a.accountnumber), coalesce(lms_acl_plain(pa.accountnumber), ''), t.sweepid, t.refno,
           b.ifsccode::text, pb.ifsccode::text, lms_acl_plain(a.accountname), lms_acl_plain(pa.accountname),
           coalesce(s.structurename, 'Fund Transfer')::text, coalesce(b.bankname, a.bankname)::text,
           coalesce(pb.bankname, pa.bankname)::text, t.transactionid, 0,
           coalesce(u.transactionlimit, 0), lms_acl_plain(a.mobilenumber),
           case when a.accounttype = 'VirtualAccount' then 1 else 0 end,
           lms_acl_plain(ma.accountnumber), mb.ifsccode::text,
           case when pa.accounttype = 'VirtualAccount' then 1 else 0 end,
           lms_acl_plain(pma.accountnumber), lms_acl_plain(ma.accountname), lms_acl_plain(pma.accountname),
           b.solid::text, pb.solid::text, lms_acl_plain(pa.emailid), lms_acl_plain(pa.mobilenumber),
           pa.accountcode::text, lms_acl_plain(pa.accountaddress), lms_acl_plain(a.emailid), lms_acl_plain(a.mobilenumber),
           a.accountcode::text, lms_acl_plain(a.accountaddress), coalesce(t.balancetransfer, 0), t.isnegative,
           case when t.transactionstatus = 'F' then 1 else 0 end, t.aclinkrelationid
      from sweeptracking t
      join accountlinkmaster l on l.aclinkid = t.aclinkid
      join accountlinkrelation r on r.aclinkid = t.aclinkid and r.aclinkrelationid = t.aclinkrelationid and r.isedited = 0
      left join accountproperties p on p.acpropertyid = (select max(x.acpropertyid) from accountproperties x
                                                          where x.aclinkrelationid = t.aclinkrelationid)
      left join accountmaster a on a.accountid = r.accountid
      left join accountmaster pa on pa.accountid = r.parentid
      left join accountmaster ma on ma.accountid = a.mappedaccountid and a.mappedaccountid > 0
      left join accountmaster pma on pma.accountid = pa.mappedaccountid and pa.mappedaccountid > 0
      left join branchmaster b on b.branchid = a.branchid
      left join branchmaster pb on pb.branchid = pa.branchid
      left join branchmaster mb on mb.branchid = ma.branchid
      left join customermaster c on c.custpkid = l.customerid
      left join accountlinkstructure s on s.structureid = l.structureid
      left join usermaster u on u.userid = p_userid
     where t.transactionid = any(p_ids)
     order by l.prioritynumber, t.aclinkid, coalesce(p.sweeppriority, 0), t.aclinkrelationid
$$;

-- Opens a sweep of each link (p_AcLinkId, else those of the list) and a tracking row of each child
-- account (of the trigger point and frequency when they are given), and answers those rows.
create or replace function getsweepaccountlistbulksweep(p_aclinkid int, p_userid int, p_aclinkidlist text,
    p_frequency text, p_triggerpoint text, p_ismanual int, cur inout refcursor) language plpgsql as $$
declare
    v_link int;
    v_sweep int;
    v_ids int[] := '{}';
    v_new int[];
begin
    for v_link in select lms_acl_sweeplinks(p_aclinkid, lms_acl_ids(p_aclinkidlist)) loop
        insert into sweepmaster (aclinkid, isreversesweep, triggerpoint, frequency, ismanual, createdby)
        values (v_link, 0, p_triggerpoint, p_frequency, coalesce(p_ismanual, 0), p_userid) returning sweepid into v_sweep;
        with ins as (
            insert into sweeptracking (sweepid, aclinkid, aclinkrelationid, fromaccountid, toaccountid, createdby)
            select v_sweep, v_link, r.aclinkrelationid, r.accountid, r.parentid, p_userid
              from accountlinkrelation r
              left join accountproperties p on p.acpropertyid = (select max(x.acpropertyid) from accountproperties x
                                                                  where x.aclinkrelationid = r.aclinkrelationid)
             where r.aclinkid = v_link and r.isedited = 0 and r.parentid > 0
               and (coalesce(p_triggerpoint, '') = '' or p.triggerpoint = p_triggerpoint)
               and (coalesce(p_frequency, '') = '' or p.frequency = p_frequency)
            returning transactionid)
        select array_agg(transactionid) into v_new from ins;
        if v_new is null then
            delete from sweepmaster where sweepid = v_sweep;
        else
            update sweeptracking set refno = 'SW' || to_char(localtimestamp, 'YYMMDD') || lpad(transactionid::text, 8, '0')
             where transactionid = any(v_new);
            v_ids := v_ids || v_new;
        end if;
    end loop;
    open cur for select * from lms_acl_sweeprows(v_ids, p_userid);
end $$;

-- Opens a reverse sweep of each link (p_AcLinkId, else the comma list) whose nodes allow it: a row
-- for each transfer of the link's last sweep that moved money from a child to its parent and is
-- not undone yet, for the same amount back.
create or replace function getreverssweepaccountlistbulksweep(p_aclinkid int, p_userid int, p_aclinkidlist text,
    p_frequency text, p_triggerpoint text, p_ismanual int, cur inout refcursor) language plpgsql as $$
declare
    v_link int;
    v_sweep int;
    v_last int;
    v_ids int[] := '{}';
    v_new int[];
    v_list int[] := (select coalesce(array_agg(lms_int(x)) filter (where lms_int(x) > 0), '{}')
                       from regexp_split_to_table(coalesce(p_aclinkidlist, ''), ',') x);
begin
    for v_link in select lms_acl_sweeplinks(p_aclinkid, v_list) loop
        select max(sweepid) into v_last from sweepmaster where aclinkid = v_link and isreversesweep = 0;
        continue when v_last is null;
        insert into sweepmaster (aclinkid, isreversesweep, triggerpoint, frequency, ismanual, createdby)
        values (v_link, 1, p_triggerpoint, p_frequency, coalesce(p_ismanual, 0), p_userid) returning sweepid into v_sweep;
        with ins as (
            insert into sweeptracking (sweepid, aclinkid, aclinkrelationid, fromaccountid, toaccountid, balancetransfer,
                                       isreversesweep, reversedtransactionid, createdby)
            select v_sweep, v_link, t.aclinkrelationid, t.toaccountid, t.fromaccountid, t.balancetransfer, 1, t.transactionid,
                   p_userid
              from sweeptracking t
              join accountlinkrelation r on r.aclinkid = t.aclinkid and r.aclinkrelationid = t.aclinkrelationid and r.isedited = 0
              left join accountproperties p on p.acpropertyid = (select max(x.acpropertyid) from accountproperties x
                                                                  where x.aclinkrelationid = t.aclinkrelationid)
             where t.sweepid = v_last and t.transactionstatus in ('Q', 'S', 'P') and t.fromaccountid = r.accountid
               and coalesce(t.balancetransfer, 0) > 0 and coalesce(p.reversesweep, 0) = 1
               and not exists (select 1 from sweeptracking z where z.reversedtransactionid = t.transactionid)
            returning transactionid)
        select array_agg(transactionid) into v_new from ins;
        if v_new is null then
            delete from sweepmaster where sweepid = v_sweep;
        else
            update sweeptracking set refno = 'RS' || to_char(localtimestamp, 'YYMMDD') || lpad(transactionid::text, 8, '0')
             where transactionid = any(v_new);
            v_ids := v_ids || v_new;
        end if;
    end loop;
    open cur for select * from lms_acl_sweeprows(v_ids, p_userid);
end $$;

-- The outcome of the checks of each row: <rows><xmldata><transactionId/><debitAccId/>..</xmldata></rows>.
-- A row with an error message has failed (F); the others are checked (P).
create or replace function updatesweeptrackingbulk(p_xmldata text) returns void language plpgsql as $$
begin
    update sweeptracking t
       set fromaccountid = coalesce(lms_int(lms_acl_val(x, 'debitAccId')), t.fromaccountid),
           toaccountid = coalesce(lms_int(lms_acl_val(x, 'creditAccId')), t.toaccountid),
           sweepmethod = lms_acl_val(x, 'sweepMethod'),
           isnegative = coalesce(lms_int(lms_acl_val(x, 'isNegative')), 0),
           structuretype = lms_acl_val(x, 'structureType'),
           errormessage = lms_acl_val(x, 'errorMessage'),
           transactionstatus = coalesce(lms_acl_val(x, 'transctionStatus'),
                                        case when lms_acl_val(x, 'errorMessage') is null then 'P' else 'F' end),
           postingstatus = lms_acl_val(x, 'postingStatus'),
           rejectresondesc = lms_acl_val(x, 'rejectResonDesc'),
           rejectresoncode = lms_acl_val(x, 'rejectResonCode'),
           stanid = lms_acl_val(x, 'stanId'),
           finfromacafterbalance = lms_acl_val(x, 'finFromAcAfterBalance')::numeric,
           fintoacafterbalance = lms_acl_val(x, 'finToAcAfterBalance')::numeric,
           lmsfromacafterbalance = lms_acl_val(x, 'lmsFromAcAfterBalance')::numeric,
           lmstoacafterbalance = lms_acl_val(x, 'lmsToAcAfterBalance')::numeric,
           refno = coalesce(lms_acl_val(x, 'refNo'), t.refno),
           updateddate = localtimestamp
      from unnest(xpath('/rows/xmldata', p_xmldata::xml)) x
     where t.transactionid = lms_int(lms_acl_val(x, 'transactionId'));
end $$;

-- The transfers handed to the queue (Q) or refused (F): <rows><xmldata><transactionId/><batchId/>
-- <SWEEPMESSAGE/><POSTING_STATUS/><TRANSACTIONSTATUS/><BALANCETRANSFER/><REFNO/></xmldata></rows>.
create or replace function updatesweeptrackingbulkafterttum(p_xmldata text) returns void language plpgsql as $$
begin
    update sweeptracking t
       set batchid = lms_acl_val(x, 'batchId')::bigint,
           sweepmessage = lms_int(lms_acl_val(x, 'SWEEPMESSAGE')),
           postingstatus = lms_acl_val(x, 'POSTING_STATUS'),
           transactionstatus = coalesce(lms_acl_val(x, 'TRANSACTIONSTATUS'), t.transactionstatus),
           balancetransfer = coalesce(lms_acl_val(x, 'BALANCETRANSFER')::numeric, t.balancetransfer),
           refno = coalesce(lms_acl_val(x, 'REFNO'), t.refno),
           errormessage = case when lms_acl_val(x, 'TRANSACTIONSTATUS') = 'F' and t.errormessage is null
                               then 'For RTGS transfer amount has to be above 2 Lakhs.' else t.errormessage end,
           updateddate = localtimestamp
      from unnest(xpath('/rows/xmldata', p_xmldata::xml)) x
     where t.transactionid = lms_int(lms_acl_val(x, 'transactionId'));
end $$;

-- Undoes the sweeps of <rows><SweepIdList><SweepId>..</SweepId></SweepIdList></rows>.
create or replace function deletesweeptrackingrecords(p_sweepidlist text) returns void language plpgsql as $$
declare
    v_ids int[] := (select coalesce(array_agg(lms_int(x::text)), '{}')
                      from unnest(xpath('/rows/SweepIdList/SweepId/text()', p_sweepidlist::xml)) x);
begin
    delete from sweeptracking where sweepid = any(v_ids);
    delete from sweepmaster where sweepid = any(v_ids);
end $$;

-- Hands the links of the list to the sweep service for a trigger point.
create or replace function addsweepaccountlisttoservicetbl(p_triggerpoint text, p_aclinkidlist text) returns void
language plpgsql as $$
begin
    insert into sweepservicelist (aclinkid, triggerpoint)
    select l.aclinkid, p_triggerpoint from accountlinkmaster l
     where l.aclinkid = any(lms_acl_ids(p_aclinkidlist)) and l.isdelete = 0 and l.refaclinkid is null
       and not exists (select 1 from sweepservicelist s where s.aclinkid = l.aclinkid
                          and s.triggerpoint is not distinct from p_triggerpoint and s.status = 'N');
end $$;

-- The TTUM lines of the day's queued sweep transfers of the user: a debit and a credit line each.
create or replace function udpgetsweeptransactionxlsdata(v_userid int, v_date text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select lms_acl_plain(a.accountnumber) as "AccountNumber", coalesce(a.currencycode, 'INR') as "CurrencyCodeOfAccountNumber",
               b.solid as "ServiceOutLet", leg.kind as "PartTranType", t.balancetransfer as "TransactionAmount",
               'CLMS' || t.transactionid as "TransactionParticular", t.createddate as createddate,
               case when t.isreversesweep = 1 then 'Account Link ReverseSweep' else 'Account Link Sweep' end
                   || ' ' || t.refno as "Remarks"
          from sweeptracking t
          join sweepmaster m on m.sweepid = t.sweepid
          cross join lateral (values ('D', t.fromaccountid, 1), ('C', t.toaccountid, 2)) leg(kind, accountid, n)
          left join accountmaster a on a.accountid = leg.accountid
          left join branchmaster b on b.branchid = a.branchid
         where t.transactionstatus = 'Q' and m.createdby = v_userid
           and t.createddate::date = coalesce(lms_configdate(v_date), current_date)
         order by t.transactionid, leg.n;
end $$;

-- ---------------------------------------------------------------------------------------------
-- The transaction queue
-- ---------------------------------------------------------------------------------------------
-- Queues the transfers of <rows><xmldata><debitAcctNo/>..<status/>..</xmldata></rows>.
create or replace function addtotransactionqueue(p_xmldata text) returns void language plpgsql as $$
begin
    insert into transactionqueue (debitacctno, creditacctno, refno, txnamount, transparticular, tranremarks, remarks, tranid,
                                  debitifsc, creditifsc, debitaccname, creditaccname, creditacccode, creditaccaddress,
                                  creditaccemailid, transactionmode, debitaccmobile, creditaccmobile, mmid, batchid, status,
                                  solid, creditsolid, modulename, debitaccountcurrentbalance, debitisnotionalpoolaccount,
                                  creditisnotionalpoolaccount, debitnotionalaccountnumber, creditnotionalaccountnumber,
                                  tdsmatchid, istds)
    select lms_acl_val(x, 'debitAcctNo'), lms_acl_val(x, 'creditAcctNo'), lms_acl_val(x, 'refNo'),
           lms_acl_val(x, 'txnAmount')::numeric, lms_acl_val(x, 'transParticular'), lms_acl_val(x, 'tranRemarks'),
           lms_acl_val(x, 'Remarks'), lms_acl_val(x, 'tranId'), lms_acl_val(x, 'debitIfsc'), lms_acl_val(x, 'creditIfsc'),
           lms_acl_val(x, 'debitAccName'), lms_acl_val(x, 'creditAccName'), lms_acl_val(x, 'creditAccCode'),
           lms_acl_val(x, 'creditAccAddress'), lms_acl_val(x, 'creditAccEmailId'), lms_acl_val(x, 'transactionMode'),
           lms_acl_val(x, 'debitAccMobile'), lms_acl_val(x, 'creditAccMobile'), lms_acl_val(x, 'mmid'),
           lms_acl_val(x, 'batchId'), coalesce(lms_acl_val(x, 'status'), 'I'), lms_acl_val(x, 'solId'),
           lms_acl_val(x, 'creditsolId'), lms_acl_val(x, 'moduleName'),
           coalesce(lms_acl_val(x, 'currentBalance')::numeric, 0), lms_acl_val(x, 'DebitIsNotionalPoolAccount'),
           lms_acl_val(x, 'CreditIsNotionalPoolAccount'), lms_acl_val(x, 'DebitNotionalAccountNumber'),
           lms_acl_val(x, 'CreditNotionalAccountNumber'), lms_acl_val(x, 'TdsMatchId'), lms_acl_val(x, 'IsTds')
      from unnest(xpath('/rows/xmldata', p_xmldata::xml)) x;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Fund disbursement (the workflow module 'Fund Disbursment' of ApproveReject)
-- ---------------------------------------------------------------------------------------------
create or replace function updatefunddisbursementworkflowname(v_solid int, v_stageworkflowname text, v_userid int,
                                                              v_cursor inout refcursor) language plpgsql as $$
begin
    update indentmaster set workflowstagename = v_stageworkflowname, updatedby = v_userid, updateddate = localtimestamp
     where indentid = v_solid and isdelete = 0;
    open v_cursor for select v_solid as "IndentId";
end $$;

create or replace function updatefunddisbursement(v_solid int, v_status int, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    update indentmaster set status = v_status, updatedby = v_userid, updateddate = localtimestamp
     where indentid = v_solid and isdelete = 0;
    open v_cursor for select coalesce((select indentid from indentmaster where indentid = v_solid), 0) as "IndentId";
end $$;

create or replace function udpaddindentstatus(v_statusid int, v_statusbyuserid int, v_indentid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    if not exists (select 1 from indentmaster where indentid = v_indentid) then
        open v_cursor for select 'Fund disbursement not found.' as msg;
        return;
    end if;
    insert into indentstatus (indentid, statusid, statusbyuserid) values (v_indentid, v_statusid, v_statusbyuserid);
    open v_cursor for select case v_statusid when 1 then 'Record has been sent to checker for Authorization.'
                                              when 3 then 'Fund disbursement approved.'
                                              when 4 then 'Fund disbursement rejected.'
                                              else 'Fund disbursement status updated.' end as msg;
end $$;

-- The (plain) numbers of both accounts of an indent.
create or replace function udpgetindetmasteraccountnumberlist(v_fundid int, v_cur inout refcursor) language plpgsql as $$
begin
    open v_cur for
        select lms_acl_plain(a.accountnumber) as "AccountnUmber"
          from indentmaster i join accountmaster a on a.accountid in (i.fromaccountid, i.toaccountid)
         where i.indentid = v_fundid
         order by a.accountid = i.toaccountid, a.accountid;
end $$;

-- The transfer of an approved indent; ISFAILED 1 when it may not go (not approved, sent already,
-- an account inactive).
create or replace function udpgetindentrequestinfo(v_fundid int, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select case when i.status <> 3 or i.batchid is not null or lms_acl_active(f) <> 1 or lms_acl_active(t) <> 1
                    then 1 else 0 end as "ISFAILED",
               i.transfertype, lms_acl_plain(f.accountnumber) as "FromAccountNumber",
               lms_acl_plain(t.accountnumber) as "ToAccountNumber",
               'FD' || to_char(localtimestamp, 'YYMMDD') || lpad(i.indentid::text, 8, '0') as "RefrenceNumber",
               'SFD' || lpad(i.indentid::text, 7, '0') as "TRANID", i.amount,
               fb.ifsccode as "FromIFSCCode", tb.ifsccode as "ToIFSCCode",
               lms_acl_plain(f.accountname) as "FromAccountName", lms_acl_plain(t.accountname) as "ToAccountName",
               lms_acl_plain(f.mobilenumber) as "FromMobileNumber", fb.solid as "DebitSolId", tb.solid as "CreditSolId",
               t.accountcode as "CreditACHCode", lms_acl_plain(t.accountaddress) as "CrdeitACHAddress",
               lms_acl_plain(t.emailid) as "CreditACHEmailId", lms_acl_plain(f.mobilenumber) as "DebitACHMobile",
               lms_acl_plain(t.mobilenumber) as "CreditACHMobile",
               case when f.accounttype = 'VirtualAccount' then 1 else 0 end as "DebitIsNotionalPoolAccount",
               f.mappedaccountid as "DebitMappedAccountId",
               case when t.accounttype = 'VirtualAccount' then 1 else 0 end as "CreditIsNotionalPoolAccount",
               t.mappedaccountid as "CreditMappedAccountId",
               lms_acl_plain(f.accountnumber) as "DebitNotionalAccountNumber",
               lms_acl_plain(t.accountnumber) as "CreditNotionalAccountNumber"
          from indentmaster i
          left join accountmaster f on f.accountid = i.fromaccountid
          left join accountmaster t on t.accountid = i.toaccountid
          left join branchmaster fb on fb.branchid = f.branchid
          left join branchmaster tb on tb.branchid = t.branchid
         where i.indentid = v_fundid and i.isdelete = 0;
end $$;

-- Records that the indent's transfer went to the queue.
create or replace function udpfundtranfer(v_fundid int, v_creditstatus text, v_stanid text, v_postingstatus text,
    v_transactiontype text, p_intrestrate numeric, v_userid int, v_batchid text, v_refno text, v_tranid text,
    v_cursor inout refcursor) language plpgsql as $$
begin
    update indentmaster
       set creditstatus = v_creditstatus, stanid = nullif(trim(v_stanid), ''), postingstatus = v_postingstatus,
           transactiontype = v_transactiontype, batchid = v_batchid, refno = v_refno, tranid = v_tranid,
           updatedby = v_userid, updateddate = localtimestamp
     where indentid = v_fundid;
    open v_cursor for select case when found then 'Fund transfer pushed to queue.' else 'Fund disbursement not found.' end as msg;
end $$;
