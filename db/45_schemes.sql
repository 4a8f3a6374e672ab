-- Schemes and scheme heads: api/SchemeMasterApi (SchemeMasterOrclBAL) and api/SchemeHeadApi
-- (SchemeHeadOrclBAL).
--
-- A scheme (schememaster) is a budget of a customer, paid from one of its accounts. Its
-- maker-checker workflow uses the review codes of the accounts (db/40_accounts.sql):
--   a new scheme   1 pending, 2 approved, 3 rejected (changed in place until approved);
--   an edit        4 pending (the values wait in schememasteredited), 5 approved, 6 rejected;
--   a delete       7 pending, 8 approved (the scheme is deleted), 9 rejected.
--   BulkSchemeAuthorize: status 1 approves, 0 rejects the pending step.
-- A scheme's accounts form a tree (schemeaccountlinkmaster, one header a scheme, and
-- schemeaccountlinkrelation, one row an account under its parent; -1 is the root). The link
-- statuses are those of the account links: 1 pending, 2 approved, 3 rejected, 6 saved. Saving a
-- link with status 2 keeps a copy of it (approvedof = the link) that ResetTree goes back to.
-- Each relation may have its fund properties (schemeaccountproperties) with their rules. A sweep
-- moves money down the tree (or up, for a parent overdrawn) in accountmaster.currentbalance and
-- records its run (schemesweepmaster), each transfer (schemesweeptracking) and its interest.
-- The sweep method and amounts of an account are its account properties (accountproperties,
-- db/40_accounts.sql); the user's transaction limit is the users area's (UDPGetUserTransactionLimit,
-- db/32_users.sql).
--
-- A scheme head (schemeheadmaster) is a government scheme with its code, limit and office order;
-- its components (sub-schemes, limitheadcomponent) are the heads of its limits. The maker and the
-- checker both save through INSERTUPDATESCHEMEHEAD with the review status of their step, as for
-- the wards (db/35_ulbs.sql): 1 add, 2 / 3 add approved / rejected, 4 edit (the values wait in
-- schemeheadmasteredit), 5 / 6 edit approved / rejected, 7 delete, 8 / 9 delete approved /
-- rejected. Customers choose their scheme head (customermaster.schemeheadid, db/30_customers.sql).
--
-- Bills of a scheme (schemebill) are what file uploads pay (importdetails.billid, db/30).

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------
create table if not exists schememaster (
    smschemeid        serial primary key,
    smschemename      varchar(200) not null,
    smbudgetamount    numeric(20, 2) not null default 0,
    smutilizedamount  numeric(20, 2) not null default 0,
    smtransferlimit   numeric(20, 2) not null default 0,
    smsweepamount     numeric(20, 2) not null default 0,
    smschemestartdate timestamp not null default localtimestamp,
    smcustomerid      int,
    accountid         int,
    status            int not null default 1,   -- 1 active, 0 inactive
    reviewstatus      int not null default 1,
    isdelete          int not null default 0,
    smcreatedby       int,
    smcreateddate     timestamp not null default localtimestamp,
    smupdateby        int,
    smupdatedate      timestamp,
    authorisedby      int,
    authoriseddate    timestamp
);
create index if not exists schememaster_customer_idx on schememaster (smcustomerid);

-- The values of an edit of an approved scheme, applied when the edit is approved.
create table if not exists schememasteredited (
    smschemeid     int primary key references schememaster (smschemeid),
    smschemename   varchar(200) not null,
    smbudgetamount numeric(20, 2) not null default 0,
    status         int not null default 1,
    smcustomerid   int,
    accountid      int,
    updatedby      int,
    updateddate    timestamp not null default localtimestamp
);

create table if not exists schemeaccountlinkmaster (
    schacclinkid       serial primary key,
    customerid         int,
    schemeid           int not null,
    outputjson         text,
    schacclinkstatus   int not null default 1,
    schemelinkcomments text,
    prioritynumber     int not null default 0,
    approvedof         int,              -- set on the copy of the last approved state of that link
    isdelete           int not null default 0,
    createdby          int,
    createddate        timestamp not null default localtimestamp,
    updatedby          int,
    updateddate        timestamp
);
create index if not exists schemeaccountlinkmaster_scheme_idx on schemeaccountlinkmaster (schemeid);

-- scaclinkrelationid: given by the code (GetXmlPath, from GetMaxSchemeAccountlinkRelationId); the
-- approved copy of a link keeps the ids of the link's relations.
create table if not exists schemeaccountlinkrelation (
    schacclinkid       int not null references schemeaccountlinkmaster (schacclinkid),
    scaclinkrelationid int not null,
    accountid          int not null,
    parentid           int not null default -1,
    blockid            int,
    scbudgetedamount   numeric(20, 2) not null default 0,
    primary key (schacclinkid, scaclinkrelationid)
);

-- The fund properties of an account in a scheme's tree, one a relation.
create table if not exists schemeaccountproperties (
    scacpropertyid     serial primary key,
    scaclinkrelationid int not null unique,
    budgetedfund       numeric(20, 2) not null default 0,
    utilizedfund       numeric(20, 2) not null default 0,
    unutilizedfund     numeric(20, 2) not null default 0,
    transferlimit      numeric(20, 2) not null default 0,
    createddate        timestamp not null default localtimestamp,
    updateddate        timestamp
);

-- The business rules (their ids) that apply to a property.
create table if not exists schemepropertyrule (
    scacpropertyid     int not null references schemeaccountproperties (scacpropertyid),
    scaclinkrelationid int not null,
    sprruleid          int not null,
    primary key (scacpropertyid, sprruleid)
);

-- One sweep run of a scheme's tree; its transfers; the interest on each transfer.
create table if not exists schemesweepmaster (
    sweepid      serial primary key,
    schacclinkid int not null,
    createdby    int,
    createddate  timestamp not null default localtimestamp
);

create table if not exists schemesweeptracking (
    transactionid      serial primary key,
    sweepid            int not null,
    scaclinkrelationid int,
    fromaccountid      int,
    toaccountid        int,
    sweepmethod        varchar(100),
    isoverdraft        int not null default 0,
    amount             numeric(20, 2),
    transactionstatus  varchar(5),         -- S swept; null not swept (see message)
    message            varchar(500),
    createdby          int,
    createddate        timestamp not null default localtimestamp,
    updateddate        timestamp
);
create index if not exists schemesweeptracking_sweep_idx on schemesweeptracking (sweepid);

create table if not exists schemesweepinterest (
    id            serial primary key,
    transactionid int not null,
    interesttype  varchar(5),             -- CR or DR
    interestrate  numeric(10, 4) not null default 0,
    amount        numeric(20, 2) not null default 0,
    createddate   timestamp not null default localtimestamp
);

create table if not exists schemebill (
    billid      serial primary key,
    billname    varchar(200) not null,
    schemeid    int not null,
    status      int not null default 1,
    createdby   int,
    createddate timestamp not null default localtimestamp,
    updatedby   int,
    updateddate timestamp
);
create index if not exists schemebill_scheme_idx on schemebill (schemeid);

create table if not exists schemeheadmaster (
    schemeheadid      serial primary key,
    schemename        varchar(200) not null,
    schemecode        varchar(50) not null,
    schemelimit       bigint not null default 0,
    officeordername   varchar(300),
    officeorderpath   varchar(500),
    officeordernumber int not null default 0,
    remarks           varchar(500),
    status            int not null default 2,   -- 1 active, 0 inactive, 2 waiting for the checker
    reviewstatus      int not null default 1,
    isdelete          int not null default 0,
    createdby         int,
    createddate       timestamp not null default localtimestamp,
    updatedby         int,
    updateddate       timestamp
);

create table if not exists schemeheadmasteredit (
    schemeheadid      int primary key references schemeheadmaster (schemeheadid),
    schemename        varchar(200),
    schemecode        varchar(50),
    schemelimit       bigint,
    officeordername   varchar(300),
    officeorderpath   varchar(500),
    officeordernumber int,
    remarks           varchar(500),
    createdby         int,
    createddate       timestamp not null default localtimestamp
);

-- The components (sub-schemes) of a scheme head; schemeid is the head's id. utilizedamount is
-- what payments have used of it.
create table if not exists limitheadcomponent (
    limitheadcomponentid serial primary key,
    schemeid             int not null references schemeheadmaster (schemeheadid),
    headcomponent        varchar(200) not null,
    status               varchar(5),
    utilizedamount       numeric(20, 2) not null default 0,
    isdelete             int not null default 0,
    createddate          timestamp not null default localtimestamp,
    updateddate          timestamp
);
create index if not exists limitheadcomponent_scheme_idx on limitheadcomponent (schemeid);

-- ---------------------------------------------------------------------------------------------
-- Helpers
-- ---------------------------------------------------------------------------------------------
-- A scheme's status as the list shows it.
create or replace function lms45_statustitle(p_status int, p_reviewstatus int) returns text
language sql immutable as $$
    select case when p_reviewstatus in (1, 4, 7) then 'Pending' when p_reviewstatus in (3, 6, 9) then 'Rejected'
                when p_status = 1 then 'Active' else 'InActive' end
$$;

-- ---------------------------------------------------------------------------------------------
-- Schemes: list, view, save, delete, authorize
-- ---------------------------------------------------------------------------------------------
-- UDPSchemeMaster: one scheme (v_smschemeid), or every scheme the user sees (v_smschemeid 0).
create or replace function udpschememaster(v_smschemeid int, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_cust int := lms_usercustomer(v_userid);
begin
    open v_cursor for
        select s.smschemeid as "smSchemeId", s.smschemename as "smSchemeName",
               s.smbudgetamount as "smBudgetAmount", s.smutilizedamount as "smUtilizedAmount",
               s.smbudgetamount - s.smutilizedamount as "smUnutilizedAmount",
               s.smtransferlimit as "smTransferLimit", s.smsweepamount as "smSweepAmount",
               s.smschemestartdate as "smSchemeStartDate", c.corporationcode as "CorporationCode",
               s.smcreatedby as "smCreatedBy", s.smcreateddate as "smCreatedDate",
               s.smupdateby as "smUpdateBy", s.smupdatedate as "smUpdateDate",
               s.status as "Status", lms45_statustitle(s.status, s.reviewstatus) as "StatusTitle",
               coalesce(s.smcustomerid, 0) as "CustomerId", l.schacclinkid as "schAccLinkId",
               l.schacclinkstatus as "SchAccLinkStatus", uu.username as "UpdatedName",
               cu.firstname as "FirstName", s.reviewstatus as "reviewstatus", l.createdby as "createdby",
               coalesce(s.accountid, 0) as "AccountId", a.accountname as "AccountName",
               s.smbudgetamount as "Amount"
          from schememaster s
          left join customermaster c on c.custpkid = s.smcustomerid
          left join accountmaster a on a.accountid = s.accountid
          left join usermaster cu on cu.userid = s.smcreatedby
          left join usermaster uu on uu.userid = s.smupdateby
          left join schemeaccountlinkmaster l on l.schemeid = s.smschemeid and l.approvedof is null and l.isdelete = 0
         where s.isdelete = 0
           and (case when coalesce(v_smschemeid, 0) <> 0 then s.smschemeid = v_smschemeid
                     else v_cust = 0 or s.smcustomerid = v_cust end)
         order by coalesce(s.smupdatedate, s.smcreateddate) desc, s.smschemeid desc;
end $$;

-- UDPEditedSchemeById: the scheme as it will be once its pending edit is approved.
create or replace function udpeditedschemebyid(v_smschemeid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select s.smschemeid as "smSchemeId", coalesce(e.smschemename, s.smschemename) as "smSchemeName",
               coalesce(e.smbudgetamount, s.smbudgetamount) as "smBudgetAmount",
               s.smutilizedamount as "smUtilizedAmount",
               coalesce(e.smbudgetamount, s.smbudgetamount) - s.smutilizedamount as "smUnutilizedAmount",
               s.smtransferlimit as "smTransferLimit", s.smsweepamount as "smSweepAmount",
               s.smschemestartdate as "smSchemeStartDate", s.smcreatedby as "smCreatedBy",
               s.smcreateddate as "smCreatedDate", coalesce(e.updatedby, s.smupdateby) as "smUpdateBy",
               coalesce(e.updateddate, s.smupdatedate) as "smUpdateDate", coalesce(e.status, s.status) as "Status",
               coalesce(e.smcustomerid, s.smcustomerid, 0) as "CustomerId", s.reviewstatus as "reviewstatus",
               coalesce(e.accountid, s.accountid, 0) as "AccountId",
               coalesce(e.smbudgetamount, s.smbudgetamount) as "Amount"
          from schememaster s
          left join schememasteredited e on e.smschemeid = s.smschemeid
         where s.smschemeid = v_smschemeid and s.isdelete = 0;
end $$;

-- UDPAddUpdateScheme: a new scheme waits for authorisation; a scheme not yet approved is changed
-- in place; an edit of an approved one waits in schememasteredited. Answers msg and reviewStatus.
create or replace function udpaddupdatescheme(v_smschemeid int, v_smschemename text, v_amount numeric,
    v_smstatus int, v_smcustomerid int, v_userid int, v_reviewstatus int, v_accountid int,
    v_currentschemeid inout refcursor)
language plpgsql as $$
declare
    cur schememaster;
    v_name text := btrim(coalesce(v_smschemename, ''));
    v_id int := coalesce(v_smschemeid, 0);
    msg text;
    review int := coalesce(v_reviewstatus, 0);
begin
    if v_id <> 0 then
        select * into cur from schememaster where smschemeid = v_id and isdelete = 0;
    end if;
    if v_name = '' then
        msg := 'Scheme name is required';
    elsif coalesce(v_amount, 0) <= 0 then
        msg := 'Scheme amount must be greater than zero';
    elsif exists (select 1 from schememaster where lower(smschemename) = lower(v_name) and isdelete = 0
                                              and smschemeid <> v_id) then
        msg := 'Scheme name already exists';
    elsif v_id = 0 then
        insert into schememaster (smschemename, smbudgetamount, status, smcustomerid, accountid, reviewstatus, smcreatedby)
        values (v_name, v_amount, coalesce(v_smstatus, 1), nullif(v_smcustomerid, 0), nullif(v_accountid, 0), 1, v_userid);
        msg := 'Scheme saved successfully and sent for authorization';
        review := 1;
    elsif cur.smschemeid is null then
        msg := 'Scheme not found';
    elsif cur.reviewstatus in (4, 7) then
        msg := 'Scheme has a pending request';
        review := cur.reviewstatus;
    elsif cur.reviewstatus in (1, 3) then
        update schememaster set smschemename = v_name, smbudgetamount = v_amount, status = coalesce(v_smstatus, status),
               smcustomerid = nullif(v_smcustomerid, 0), accountid = nullif(v_accountid, 0), reviewstatus = 1,
               smupdateby = v_userid, smupdatedate = localtimestamp
         where smschemeid = v_id;
        msg := 'Scheme updated successfully and sent for authorization';
        review := 1;
    else
        insert into schememasteredited (smschemeid, smschemename, smbudgetamount, status, smcustomerid, accountid, updatedby)
        values (v_id, v_name, v_amount, coalesce(v_smstatus, cur.status), nullif(v_smcustomerid, 0), nullif(v_accountid, 0), v_userid)
        on conflict (smschemeid) do update set smschemename = excluded.smschemename,
               smbudgetamount = excluded.smbudgetamount, status = excluded.status, smcustomerid = excluded.smcustomerid,
               accountid = excluded.accountid, updatedby = excluded.updatedby, updateddate = localtimestamp;
        update schememaster set reviewstatus = 4, smupdateby = v_userid, smupdatedate = localtimestamp
         where smschemeid = v_id;
        msg := 'Scheme updated successfully and sent for authorization';
        review := 4;
    end if;
    open v_currentschemeid for select msg as "msg", review as "reviewStatus";
end $$;

-- BulkSchemeAuthorize: approve (v_status 1) or reject (0) the pending step of a scheme;
-- v_reviewstatus is the step the checker saw: nothing is done if the scheme has moved on since.
create or replace function bulkschemeauthorize(v_schemeid int, v_reviewstatus int, v_status int, v_userid int)
returns void language plpgsql as $$
declare
    cur schememaster;
    approve boolean := v_status = 1;
begin
    select * into cur from schememaster where smschemeid = v_schemeid and isdelete = 0;
    if not found or cur.reviewstatus not in (1, 4, 7) or cur.reviewstatus <> coalesce(v_reviewstatus, cur.reviewstatus) then
        return;
    end if;
    if approve and cur.reviewstatus = 4 then
        update schememaster s set smschemename = e.smschemename, smbudgetamount = e.smbudgetamount, status = e.status,
               smcustomerid = e.smcustomerid, accountid = e.accountid
          from schememasteredited e where e.smschemeid = s.smschemeid and s.smschemeid = v_schemeid;
    elsif approve and cur.reviewstatus = 7 then
        update schememaster set isdelete = 1, status = 0 where smschemeid = v_schemeid;
    end if;
    delete from schememasteredited where smschemeid = v_schemeid;
    update schememaster set reviewstatus = cur.reviewstatus + case when approve then 1 else 2 end,
           authorisedby = v_userid, authoriseddate = localtimestamp
     where smschemeid = v_schemeid;
end $$;

-- UDPDeleteSchemeById: a scheme not yet approved goes at once; an approved one waits for the
-- checker (review 7). A scheme whose accounts are linked stays.
create or replace function udpdeleteschemebyid(v_schemeid int, v_userid int, v_message inout refcursor)
language plpgsql as $$
declare
    cur schememaster;
    msg text;
begin
    select * into cur from schememaster where smschemeid = v_schemeid and isdelete = 0;
    if not found then
        msg := 'Scheme not found';
    elsif exists (select 1 from schemeaccountlinkmaster where schemeid = v_schemeid and isdelete = 0) then
        msg := 'Scheme is linked to accounts and cannot be deleted';
    elsif cur.reviewstatus in (4, 7) then
        msg := 'Scheme has a pending request';
    elsif cur.reviewstatus in (1, 3) then
        update schememaster set isdelete = 1, status = 0, smupdateby = v_userid, smupdatedate = localtimestamp
         where smschemeid = v_schemeid;
        msg := 'Scheme deleted successfully';
    else
        update schememaster set reviewstatus = 7, smupdateby = v_userid, smupdatedate = localtimestamp
         where smschemeid = v_schemeid;
        msg := 'Scheme deletion sent for authorization';
    end if;
    open v_message for select msg as "msg";
end $$;

-- UDPBulkDeleteSchemeById: deletes a scheme at once, unless its accounts are linked.
create or replace function udpbulkdeleteschemebyid(v_schemeid int) returns void
language plpgsql as $$
begin
    update schememaster set isdelete = 1, status = 0, smupdatedate = localtimestamp
     where smschemeid = v_schemeid
       and not exists (select 1 from schemeaccountlinkmaster where schemeid = v_schemeid and isdelete = 0);
    delete from schememasteredited e where e.smschemeid = v_schemeid
       and exists (select 1 from schememaster s where s.smschemeid = v_schemeid and s.isdelete = 1);
end $$;

-- Who made the scheme and when; who changed it last and when.
create or replace function getcreatednupateddateofschememaster(v_schemeid int, v_cursor1 inout refcursor,
    v_cursor2 inout refcursor)
language plpgsql as $$
begin
    open v_cursor1 for
        select u.firstname as "FirstName", u.lastname as "LastName",
               to_char(s.smcreateddate, 'DD-MM-YYYY HH:MI AM') as "smCreatedDate"
          from schememaster s join usermaster u on u.userid = s.smcreatedby
         where s.smschemeid = v_schemeid;
    open v_cursor2 for
        select u.firstname as "FirstName", u.lastname as "LastName",
               to_char(s.smupdatedate, 'DD-MM-YYYY HH:MI AM') as "smUpdateDate"
          from schememaster s join usermaster u on u.userid = s.smupdateby
         where s.smschemeid = v_schemeid and s.smupdatedate is not null;
end $$;

-- UDPIsSchemeNameExist: how many other schemes have this name.
create or replace function udpisschemenameexist(v_schemename text, v_schemeid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select count(*)::int as "Count" from schememaster
         where lower(smschemename) = lower(btrim(v_schemename)) and isdelete = 0
           and smschemeid <> coalesce(v_schemeid, 0);
end $$;

-- UDPGetSchemeListForDropdown: the approved, active schemes whose accounts are not linked yet,
-- and the scheme v_schemeid (the one the form shows).
create or replace function udpgetschemelistfordropdown(v_schemeid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select s.smschemeid as "smSchemeId", s.smschemename as "smSchemeName", s.status as "Status",
               coalesce(s.smcustomerid, 0) as "CustomerId"
          from schememaster s
         where s.isdelete = 0
           and (s.smschemeid = coalesce(v_schemeid, 0)
                or s.status = 1 and s.reviewstatus in (2, 4, 5, 6, 9)
                   and not exists (select 1 from schemeaccountlinkmaster l where l.schemeid = s.smschemeid and l.isdelete = 0))
         order by s.smschemename;
end $$;

-- ---------------------------------------------------------------------------------------------
-- The scheme's account tree
-- ---------------------------------------------------------------------------------------------
-- GetAccountsForSchemeParentAccount: the customer's approved, active accounts (the user's
-- customer's when none is given).
create or replace function getaccountsforschemeparentaccount(p_userid int, p_customerid int, cur inout refcursor)
language plpgsql as $$
declare
    v_cust int := coalesce(nullif(p_customerid, 0), lms_usercustomer(p_userid));
begin
    open cur for
        select a.accountid as "AccountId", a.accountname as "AccountName", a.accountnumber as "AccountNumber",
               case when coalesce(b.correspondentbank, '') not in ('', '0') then 1 else 0 end as "IsCorrespondentBank",
               0 as "IsNotionalMapped", 0 as "IsNotionalPoolAccount", a.currentbalance as "CurrentBalance"
          from accountmaster a
          left join branchmaster b on b.branchid = a.branchid
         where a.accountstatus = 1 and a.reviewstatus in (2, 4, 5, 6, 7, 8, 9)
           and (v_cust = 0 or a.customerid = v_cust)
         order by a.accountid;
end $$;

create or replace function getmaxschemeaccountlinkrelationid(v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select coalesce(max(scaclinkrelationid), 0) as "MaxscAcLinkRelationId" from schemeaccountlinkrelation;
end $$;

-- Replaces the relations of a link with those of the code's XML (GetXmlPath).
create or replace function lms45_saverelations(p_linkid int, p_xml text) returns void
language plpgsql as $$
begin
    delete from schemeaccountlinkrelation where schacclinkid = p_linkid;
    if coalesce(btrim(p_xml), '') = '' then
        return;
    end if;
    insert into schemeaccountlinkrelation (schacclinkid, scaclinkrelationid, accountid, parentid, blockid, scbudgetedamount)
    select p_linkid,
           (xpath('/*/scAcLinkRelationId/text()', r))[1]::text::int,
           (xpath('/*/AccountId/text()', r))[1]::text::int,
           coalesce((xpath('/*/ParentId/text()', r))[1]::text::int, -1),
           (xpath('/*/BlockId/text()', r))[1]::text::int,
           coalesce(nullif((xpath('/*/scBudgetedAmount/text()', r))[1]::text, '')::numeric, 0)
      from unnest(xpath('/rows/SchemeAccountLinkRelation', p_xml::xml)) r;
end $$;

-- UDPInsertUpdateSchemeAccountLinkMaster: saves a scheme's account tree (one a scheme); saved
-- with status 2 (approved) it also becomes the state that ResetTree goes back to. Answers msg and
-- currId (0 when refused).
create or replace function udpinsertupdateschemeaccountlinkmaster(v_schacclinkid int, v_customerid int,
    v_outputjson text, v_schacclinkstatus int, v_schacclinkcomment text, v_xmldata text, v_userid int,
    v_schemeid int, v_prioritynumber int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_id int := coalesce(v_schacclinkid, 0);
    v_copy int;
    msg text;
begin
    if not exists (select 1 from schememaster where smschemeid = v_schemeid and isdelete = 0) then
        msg := 'Scheme not found';
        v_id := 0;
    elsif exists (select 1 from schemeaccountlinkmaster where schemeid = v_schemeid and isdelete = 0
                                                         and approvedof is null and schacclinkid <> v_id) then
        msg := 'Accounts of this scheme are already linked';
        v_id := 0;
    elsif v_id <> 0 and not exists (select 1 from schemeaccountlinkmaster where schacclinkid = v_id
                                                                          and isdelete = 0 and approvedof is null) then
        msg := 'Scheme account link not found';
        v_id := 0;
    elsif v_id = 0 then
        insert into schemeaccountlinkmaster (customerid, schemeid, outputjson, schacclinkstatus, schemelinkcomments,
                                             prioritynumber, createdby)
        values (v_customerid, v_schemeid, v_outputjson, coalesce(v_schacclinkstatus, 1), v_schacclinkcomment,
                coalesce(v_prioritynumber, 0), v_userid)
        returning schacclinkid into v_id;
        msg := 'Scheme account link saved successfully';
    else
        update schemeaccountlinkmaster set customerid = v_customerid, schemeid = v_schemeid, outputjson = v_outputjson,
               schacclinkstatus = coalesce(v_schacclinkstatus, schacclinkstatus), schemelinkcomments = v_schacclinkcomment,
               prioritynumber = coalesce(v_prioritynumber, prioritynumber), updatedby = v_userid,
               updateddate = localtimestamp
         where schacclinkid = v_id;
        msg := 'Scheme account link updated successfully';
    end if;
    if v_id <> 0 then
        perform lms45_saverelations(v_id, v_xmldata);
        if v_schacclinkstatus = 2 then
            -- the approved state: a copy of the link as saved now
            delete from schemeaccountlinkrelation where schacclinkid in
                (select schacclinkid from schemeaccountlinkmaster where approvedof = v_id);
            delete from schemeaccountlinkmaster where approvedof = v_id;
            insert into schemeaccountlinkmaster (customerid, schemeid, outputjson, schacclinkstatus, schemelinkcomments,
                                                 prioritynumber, approvedof, createdby, createddate, updatedby, updateddate)
            select customerid, schemeid, outputjson, 2, schemelinkcomments, prioritynumber, v_id, createdby,
                   createddate, updatedby, updateddate
              from schemeaccountlinkmaster where schacclinkid = v_id
            returning schacclinkid into v_copy;
            insert into schemeaccountlinkrelation (schacclinkid, scaclinkrelationid, accountid, parentid, blockid, scbudgetedamount)
            select v_copy, scaclinkrelationid, accountid, parentid, blockid, scbudgetedamount
              from schemeaccountlinkrelation where schacclinkid = v_id;
            msg := 'Scheme account link approved successfully';
        end if;
    end if;
    open v_cursor for select msg as "msg", v_id as "currId";
end $$;

-- The header and the relations of a link (the code reads them as the first and second table).
create or replace function lms45_link(p_linkid int) returns setof refcursor
language plpgsql as $$
declare
    c1 refcursor;
    c2 refcursor;
begin
    open c1 for
        select l.schacclinkid as "schAccLinkId", coalesce(l.customerid, 0) as "CustomerId", l.outputjson as "OutputJson",
               l.schacclinkstatus as "schAccLinkStatus", l.schemelinkcomments as "SchemeLinkComments",
               l.prioritynumber as "PriorityNumber", coalesce(l.createdby, 0) as "CreatedBy", l.updatedby as "UpdatedBy"
          from schemeaccountlinkmaster l
         where l.schacclinkid = p_linkid and l.isdelete = 0;
    return next c1;
    open c2 for
        select r.scaclinkrelationid as "scAcLinkRelationId", r.schacclinkid as "SchAccLinkId",
               r.accountid as "AccountId", r.parentid as "ParentId", a.accountnumber as "AccountNumber",
               coalesce(a.currentbalance, 0) as "CurrentBalance", r.scbudgetedamount as "scBudgetedAmount",
               (select count(*) from schemepropertyrule pr where pr.scaclinkrelationid = r.scaclinkrelationid)::int as "RuleCount"
          from schemeaccountlinkrelation r
          join schemeaccountlinkmaster l on l.schacclinkid = r.schacclinkid and l.isdelete = 0
          left join accountmaster a on a.accountid = r.accountid
         where r.schacclinkid = p_linkid
         order by r.scaclinkrelationid;
    return next c2;
end $$;

-- GetSchemeAccountMasterLink: the link as saved last.
create or replace function getschemeaccountmasterlink(v_schaclinkid int) returns setof refcursor
language sql as $$ select lms45_link(v_schaclinkid) $$;

-- getschemeaccountmasterlinkEdited: the link with the edits saved since its approval (the working
-- state; the approved one is its copy).
create or replace function getschemeaccountmasterlinkedited(v_schaclinkid int) returns setof refcursor
language sql as $$ select lms45_link(v_schaclinkid) $$;

-- GetSchemeAccountLinkIdForResetTree: the copy of the last approved state of a link, 0 if none.
create or replace function getschemeaccountlinkidforresettree(v_scaclinkid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select coalesce((select max(schacclinkid) from schemeaccountlinkmaster
                          where approvedof = v_scaclinkid and isdelete = 0), 0) as "SchAccLinkId";
end $$;

-- UDPCLEARTREE: takes every account out of a link's tree.
create or replace function udpcleartree(v_scaclinkid int, v_outputjson text) returns void
language plpgsql as $$
begin
    delete from schemeaccountlinkrelation where schacclinkid = v_scaclinkid;
    update schemeaccountlinkmaster set outputjson = v_outputjson, updateddate = localtimestamp
     where schacclinkid = v_scaclinkid and approvedof is null;
end $$;

-- UDPGetMaxSchemeAccountLinkPrirority: the highest priority among the customer's links.
create or replace function udpgetmaxschemeaccountlinkprirority(v_customerid int, cursor1 inout refcursor)
language plpgsql as $$
begin
    open cursor1 for
        select coalesce(max(prioritynumber), 0) as "MaxPriority" from schemeaccountlinkmaster
         where customerid = v_customerid and isdelete = 0 and approvedof is null;
end $$;

create or replace function getcreatednupateddateofschemeaccountlink(v_scaccountid int, v_cursor1 inout refcursor,
    v_cursor2 inout refcursor)
language plpgsql as $$
begin
    open v_cursor1 for
        select u.firstname as "FirstName", u.lastname as "LastName",
               to_char(l.createddate, 'DD-MM-YYYY HH:MI AM') as "createddate"
          from schemeaccountlinkmaster l join usermaster u on u.userid = l.createdby
         where l.schacclinkid = v_scaccountid;
    open v_cursor2 for
        select u.firstname as "FirstName", u.lastname as "LastName",
               to_char(l.updateddate, 'DD-MM-YYYY HH:MI AM') as "updateddate"
          from schemeaccountlinkmaster l join usermaster u on u.userid = l.updatedby
         where l.schacclinkid = v_scaccountid and l.updateddate is not null;
end $$;

-- GetStructorType: the transfer kinds of the links (accountlinkstructure, db/42_account_links.sql).
create or replace function getstructortype() returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for select structureid as "Strid", structurename as "StrName" from accountlinkstructure order by structureid;
    return next c;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Account properties in a scheme's tree
-- ---------------------------------------------------------------------------------------------
-- UDPInsertUpdateSchemeAccountProperties: the funds of one relation and its rules (the code's
-- XML, GetRuleXmlPath); answers v_Message and currId (0 when refused).
create or replace function udpinsertupdateschemeaccountproperties(v_scacpropertyid int, v_scaclinkrelationid int,
    v_budgetedfund numeric, v_utilizedfund numeric, v_unutilizedfund numeric, v_transferlimit numeric,
    v_rules text, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_id int;
    msg text;
begin
    if not exists (select 1 from schemeaccountlinkrelation where scaclinkrelationid = v_scaclinkrelationid) then
        msg := 'Account is not in a scheme''s tree';
        v_id := 0;
    else
        select scacpropertyid into v_id from schemeaccountproperties
         where scaclinkrelationid = v_scaclinkrelationid or scacpropertyid = coalesce(v_scacpropertyid, 0)
         order by (scaclinkrelationid = v_scaclinkrelationid) desc limit 1;
        if v_id is null then
            insert into schemeaccountproperties (scaclinkrelationid, budgetedfund, utilizedfund, unutilizedfund, transferlimit)
            values (v_scaclinkrelationid, coalesce(v_budgetedfund, 0), coalesce(v_utilizedfund, 0),
                    coalesce(v_unutilizedfund, 0), coalesce(v_transferlimit, 0))
            returning scacpropertyid into v_id;
            msg := 'Account properties saved successfully';
        else
            update schemeaccountproperties set scaclinkrelationid = v_scaclinkrelationid,
                   budgetedfund = coalesce(v_budgetedfund, 0), utilizedfund = coalesce(v_utilizedfund, 0),
                   unutilizedfund = coalesce(v_unutilizedfund, 0), transferlimit = coalesce(v_transferlimit, 0),
                   updateddate = localtimestamp
             where scacpropertyid = v_id;
            msg := 'Account properties updated successfully';
        end if;
        delete from schemepropertyrule where scacpropertyid = v_id;
        if coalesce(btrim(v_rules), '') <> '' then
            insert into schemepropertyrule (scacpropertyid, scaclinkrelationid, sprruleid)
            select distinct v_id, v_scaclinkrelationid, (xpath('/*/RuleId/text()', r))[1]::text::int
              from unnest(xpath('/rows/PropertyRule', v_rules::xml)) r
             where (xpath('/*/RuleId/text()', r))[1] is not null;
        end if;
    end if;
    open v_cursor for select msg as "v_Message", v_id as "currId";
end $$;

-- UDPGetSchemeAccountProperties: the properties of the accounts in the customer's trees.
create or replace function udpgetschemeaccountproperties(v_customerid int) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select p.scacpropertyid as "scAcPropertyId", p.scaclinkrelationid as "scAcLinkRelationId",
               p.budgetedfund as "BudgetedFund", p.utilizedfund as "UtilizedFund",
               p.unutilizedfund as "UnUtilizedFund", p.transferlimit as "TransferLimit"
          from schemeaccountproperties p
         where exists (select 1 from schemeaccountlinkrelation r
                         join schemeaccountlinkmaster l on l.schacclinkid = r.schacclinkid
                        where r.scaclinkrelationid = p.scaclinkrelationid and l.isdelete = 0
                          and l.customerid = v_customerid)
         order by p.scacpropertyid;
    return next c;
end $$;

create or replace function udpgetrulesbypropertyid(v_propertyid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select sprruleid as "SPRRULEID" from schemepropertyrule where scacpropertyid = v_propertyid order by sprruleid;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Sweep over a scheme's tree (SweepOnSchemeAccounts; one transaction of the caller)
-- ---------------------------------------------------------------------------------------------
-- The sweep properties of an account: its latest account properties.
create or replace function lms45_sweepprops(p_accountid int,
    out sweepmethod text, out fixedsweepamount numeric, out fixedsweeppercentamt numeric)
language sql stable as $$
    select p.sweepmethod::text, p.fixedsweepamount, p.fixedsweeppercentamt
      from accountproperties p where p.accountid = p_accountid
     order by p.acpropertyid desc limit 1
$$;

-- GetSweepSchemeAccountList: every account of the link's tree with its balance, sweep properties
-- and state (AccountIsActive 1 active, 0 inactive, 2 pending; CustomerStatus 1 active).
create or replace function getsweepschemeaccountlist(v_sclinkid int, cur inout refcursor)
language plpgsql as $$
begin
    open cur for
        select r.schacclinkid as "schacclinkid", r.scaclinkrelationid as "scAccountRelationId",
               r.accountid as "accountid", r.parentid as "parentid",
               coalesce(sp.sweepmethod, '') as "SweepMethod", coalesce(a.currentbalance, 0) as "CurrentBalance",
               coalesce(sp.fixedsweepamount, 0) as "FixedSweepAmount", 0 as "IsHoliday",
               case when a.accountid is null or a.accountstatus = 0 then 0 when a.reviewstatus in (1, 3) then 2 else 1 end
                   as "AccountIsActive",
               case when pa.accountid is null then 1 when pa.accountstatus = 0 then 0
                    when pa.reviewstatus in (1, 3) then 2 else 1 end as "ParentAccountIsActive",
               case when c.status = 1 then 1 else 0 end as "CustomerStatus",
               coalesce(sp.fixedsweeppercentamt, 0) as "FixedSweepPercentAmount"
          from schemeaccountlinkrelation r
          join schemeaccountlinkmaster l on l.schacclinkid = r.schacclinkid and l.isdelete = 0
          left join customermaster c on c.custpkid = l.customerid
          left join accountmaster a on a.accountid = r.accountid
          left join accountmaster pa on pa.accountid = r.parentid
          left join lateral lms45_sweepprops(r.accountid) sp on true
         where r.schacclinkid = v_sclinkid
         order by r.scaclinkrelationid;
end $$;

create or replace function updateschemesweepmaster(v_userid int, v_sclinkid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_id int;
begin
    insert into schemesweepmaster (schacclinkid, createdby) values (v_sclinkid, v_userid) returning sweepid into v_id;
    open v_cursor for select v_id as "SweepId";
end $$;

create or replace function getschemeparentaccountbalance(v_parentaccountid int, v_sclinkid int, v_schemeid int,
    cur inout refcursor)
language plpgsql as $$
begin
    open cur for
        select coalesce((select currentbalance from accountmaster where accountid = v_parentaccountid), 0) as "CurrentBalance";
end $$;

create or replace function updateschemesweeptracking(v_scsweepid int, v_scaccountrelaitonid int, v_fromaccountid int,
    v_toaccountid int, v_sweepmethod text, v_isoverdraft int, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_id int;
begin
    insert into schemesweeptracking (sweepid, scaclinkrelationid, fromaccountid, toaccountid, sweepmethod, isoverdraft, createdby)
    values (v_scsweepid, v_scaccountrelaitonid, v_fromaccountid, v_toaccountid, v_sweepmethod, coalesce(v_isoverdraft, 0), v_userid)
    returning transactionid into v_id;
    open v_cursor for select v_id as "TransactionId";
end $$;

create or replace function updateschemesweeptrackingmessage(v_transactionid int, v_message text) returns void
language sql as $$
    update schemesweeptracking set message = v_message, updateddate = localtimestamp where transactionid = v_transactionid
$$;

-- SchemeSweepOnAccounts: moves the amount of the sweep method from one account to the other: the
-- child's fixed amount ("Fixed Sweep") or its percentage of the parent's balance ("Fixed Sweep
-- Percent"); the scheme's swept total (smsweepamount) grows by it.
create or replace function schemesweeponaccounts(v_scaclinkid int, v_sweepmethod text, v_fromaccount int,
    v_toaccount int, v_isbalancepositive int, v_accountrelationid int, v_transactionid int) returns void
language plpgsql as $$
declare
    r schemeaccountlinkrelation;
    sp record;
    v_amount numeric;
begin
    select * into r from schemeaccountlinkrelation where schacclinkid = v_scaclinkid and scaclinkrelationid = v_accountrelationid;
    select * into sp from lms45_sweepprops(r.accountid);
    if v_sweepmethod = 'Fixed Sweep Percent' then
        v_amount := round(abs(coalesce((select currentbalance from accountmaster where accountid = r.parentid), 0))
                          * coalesce(sp.fixedsweeppercentamt, 0) / 100, 2);
    else
        v_amount := coalesce(sp.fixedsweepamount, 0);
    end if;
    update accountmaster set currentbalance = currentbalance - v_amount where accountid = v_fromaccount;
    update accountmaster set currentbalance = currentbalance + v_amount where accountid = v_toaccount;
    update schemesweeptracking set amount = v_amount, transactionstatus = 'S', message = 'Swept', updateddate = localtimestamp
     where transactionid = v_transactionid;
    update schememaster set smsweepamount = smsweepamount + v_amount
     where smschemeid = (select schemeid from schemeaccountlinkmaster where schacclinkid = v_scaclinkid);
end $$;

-- AddSchemeAccountSweepIntrest: interest at the given rate (percent) on the amount of a transfer.
create or replace function addschemeaccountsweepintrest(v_transactionid int, v_intresttype text, v_intrestrate numeric)
returns void language plpgsql as $$
begin
    insert into schemesweepinterest (transactionid, interesttype, interestrate, amount)
    select v_transactionid, v_intresttype, coalesce(v_intrestrate, 0),
           round(coalesce(t.amount, 0) * coalesce(v_intrestrate, 0) / 100, 2)
      from schemesweeptracking t where t.transactionid = v_transactionid;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Bills of a scheme
-- ---------------------------------------------------------------------------------------------
create or replace function addbilltoscheme(v_smschemeid int, v_smuserid int, v_smbillnumber text, v_smstatus int,
    v_smbillid int) returns void
language plpgsql as $$
begin
    if coalesce(v_smbillid, 0) = 0 then
        insert into schemebill (billname, schemeid, status, createdby, updatedby)
        values (btrim(v_smbillnumber), v_smschemeid, coalesce(v_smstatus, 1), v_smuserid, v_smuserid);
    else
        update schemebill set billname = coalesce(nullif(btrim(v_smbillnumber), ''), billname),
               status = coalesce(v_smstatus, status), updatedby = v_smuserid, updateddate = localtimestamp
         where billid = v_smbillid and schemeid = v_smschemeid;
    end if;
end $$;

create or replace function getbilltoscheme(v_smschemeid int, v_smuserid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select billid as "BILLID", billname as "BILLNAME", status as "STATUS", schemeid as "SCHEMEID",
               coalesce(updatedby, createdby, 0) as "UPDATEDBY"
          from schemebill where schemeid = v_smschemeid
         order by billid;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Scheme heads and their components
-- ---------------------------------------------------------------------------------------------
create or replace function getlimitheadcomponentslist(v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select c.limitheadcomponentid as "LimitHeadComponentId", c.headcomponent as "HeadComponent"
          from limitheadcomponent c join schemeheadmaster h on h.schemeheadid = c.schemeid
         where c.isdelete = 0 and h.isdelete = 0
         order by c.headcomponent, c.limitheadcomponentid;
end $$;

-- INSERTUPDATESCHEMEHEAD: saves a scheme head at the maker's or the checker's step (see the top);
-- answers SchemeID (0 when refused) and Message.
create or replace function insertupdateschemehead(v_schemeheadid text, v_schemename text, v_schemecode text,
    v_schemelimit bigint, v_officeorderfilename text, v_officeorderfilepath text, v_officeorderno int,
    v_remarks text, v_status int, v_reviewstatus int, v_isdelete int, v_userid int, v_updtedby int,
    v_cursor inout refcursor)
language plpgsql as $$
declare
    v_id int := coalesce(nullif(btrim(v_schemeheadid), '')::int, 0);
    v_review int := coalesce(nullif(v_reviewstatus, 0), 1);
    v_stat int := coalesce(v_status, 2);
    v_user int := coalesce(v_updtedby, v_userid);
    msg text;
begin
    if (v_id = 0 or v_review = 4)
       and (btrim(coalesce(v_schemename, '')) = '' or btrim(coalesce(v_schemecode, '')) = '') then
        msg := 'Scheme name and scheme code are required';
        v_id := 0;
    elsif (v_id = 0 or v_review = 4)
          and exists (select 1 from schemeheadmaster where isdelete = 0 and schemeheadid <> v_id
                         and (lower(schemecode) = lower(btrim(v_schemecode)) or lower(schemename) = lower(btrim(v_schemename)))) then
        msg := 'Scheme name or scheme code already exists';
        v_id := 0;
    elsif v_id = 0 then
        insert into schemeheadmaster (schemename, schemecode, schemelimit, officeordername, officeorderpath,
                                      officeordernumber, remarks, status, reviewstatus, createdby)
        values (btrim(v_schemename), btrim(v_schemecode), coalesce(v_schemelimit, 0), v_officeorderfilename,
                v_officeorderfilepath, coalesce(v_officeorderno, 0), v_remarks, v_stat, v_review, v_userid)
        returning schemeheadid into v_id;
        msg := 'Scheme details have been sent to checker for review';
    elsif not exists (select 1 from schemeheadmaster where schemeheadid = v_id and isdelete = 0) then
        msg := 'Scheme not found';
        v_id := 0;
    elsif v_review = 4 then
        insert into schemeheadmasteredit (schemeheadid, schemename, schemecode, schemelimit, officeordername,
                                          officeorderpath, officeordernumber, remarks, createdby)
        values (v_id, btrim(v_schemename), btrim(v_schemecode), coalesce(v_schemelimit, 0), v_officeorderfilename,
                v_officeorderfilepath, coalesce(v_officeorderno, 0), v_remarks, v_user)
        on conflict (schemeheadid) do update set schemename = excluded.schemename, schemecode = excluded.schemecode,
               schemelimit = excluded.schemelimit,
               officeordername = coalesce(excluded.officeordername, schemeheadmasteredit.officeordername),
               officeorderpath = coalesce(excluded.officeorderpath, schemeheadmasteredit.officeorderpath),
               officeordernumber = excluded.officeordernumber, remarks = excluded.remarks,
               createdby = excluded.createdby, createddate = localtimestamp;
        update schemeheadmaster set reviewstatus = 4, updatedby = v_user, updateddate = localtimestamp
         where schemeheadid = v_id;
        msg := 'Scheme details have been sent to checker for review';
    elsif v_review = 5 then
        update schemeheadmaster h set schemename = e.schemename, schemecode = e.schemecode, schemelimit = e.schemelimit,
               officeordername = coalesce(e.officeordername, h.officeordername),
               officeorderpath = coalesce(e.officeorderpath, h.officeorderpath),
               officeordernumber = e.officeordernumber, remarks = e.remarks
          from schemeheadmasteredit e where e.schemeheadid = h.schemeheadid and h.schemeheadid = v_id;
        delete from schemeheadmasteredit where schemeheadid = v_id;
        update schemeheadmaster set status = v_stat, reviewstatus = 5, updatedby = v_user, updateddate = localtimestamp
         where schemeheadid = v_id;
        msg := 'Scheme details approved successfully';
    elsif v_review = 6 then
        delete from schemeheadmasteredit where schemeheadid = v_id;
        update schemeheadmaster set status = v_stat, reviewstatus = 6, updatedby = v_user, updateddate = localtimestamp
         where schemeheadid = v_id;
        msg := 'Scheme details rejected successfully';
    else
        update schemeheadmaster set status = case when v_review = 7 then status when v_review = 8 then 0 else v_stat end,
               reviewstatus = v_review, isdelete = case when v_review = 8 or v_isdelete = 1 then 1 else isdelete end,
               updatedby = v_user, updateddate = localtimestamp
         where schemeheadid = v_id;
        msg := case v_review when 2 then 'Scheme details approved successfully'
                             when 3 then 'Scheme details rejected successfully'
                             when 7 then 'Scheme details have been sent to checker for review'
                             when 8 then 'Scheme deleted successfully'
                             when 9 then 'Scheme details rejected successfully'
                             else 'Scheme details saved successfully' end;
    end if;
    open v_cursor for select v_id as "SchemeID", msg as "Message";
end $$;

-- ADDUPDATEHEADCOMPONENT: adds a component to a head (or sets the status of the one of that name).
create or replace function addupdateheadcomponent(v_schemeid int, v_headcomponent text, v_status text)
returns setof refcursor language plpgsql as $$
declare
    c refcursor;
    v_id int;
begin
    select limitheadcomponentid into v_id from limitheadcomponent
     where schemeid = v_schemeid and isdelete = 0 and lower(headcomponent) = lower(btrim(v_headcomponent));
    if v_id is null and btrim(coalesce(v_headcomponent, '')) <> '' then
        insert into limitheadcomponent (schemeid, headcomponent, status)
        values (v_schemeid, btrim(v_headcomponent), v_status) returning limitheadcomponentid into v_id;
    elsif v_id is not null then
        update limitheadcomponent set status = v_status, updateddate = localtimestamp where limitheadcomponentid = v_id;
    end if;
    open c for select coalesce(v_id, 0) as "LimitHeadComponentId";
    return next c;
end $$;

-- The heads the filters match (deleted ones excepted).
create or replace function lms45_headrows(p_headid int, p_name text, p_code text, p_limit text, p_status text,
    p_requesttype int, p_createdby text, p_createddate timestamp)
returns setof schemeheadmaster
language sql stable as $$
    select h.* from schemeheadmaster h
      left join usermaster u on u.userid = h.createdby
     where h.isdelete = 0
       and (coalesce(p_headid, 0) = 0 or h.schemeheadid = p_headid)
       and (coalesce(p_name, '') = '' or h.schemename ilike '%' || p_name || '%')
       and (coalesce(p_code, '') = '' or h.schemecode ilike '%' || p_code || '%')
       and (coalesce(p_limit, '') = '' or h.schemelimit::text = btrim(p_limit))
       and (coalesce(p_status, '') = '' or h.status::text = p_status
            or case h.status when 1 then 'Active' when 0 then 'Inactive' else 'Pending' end ilike p_status)
       and (coalesce(p_requesttype, 0) = 0 or h.reviewstatus = p_requesttype)
       and (coalesce(p_createdby, '') = '' or u.firstname = p_createdby)
       and (p_createddate is null or h.createddate::date = p_createddate::date)
$$;

-- GETSCHEMEHEADDATA: a page of heads, newest first (or oldest, sort order 'asc'); the count; the
-- components of the head v_schemeheadid.
create or replace function getschemeheaddata(v_userid int, v_schemeheadid int, v_pageno int, v_pagesize int,
    v_schemename text, v_schemecode text, v_schemelimit text, v_status text, v_requesttype int, v_createdby text,
    v_createddate timestamp, v_sortorder text, v_cursor inout refcursor, v_cursor1 inout refcursor,
    v_cursor2 inout refcursor)
language plpgsql as $$
declare
    v_size int := case when coalesce(v_pagesize, 0) > 0 then v_pagesize else 2147483647 end;
    v_offset int := case when coalesce(v_pagesize, 0) > 0 then greatest(coalesce(v_pageno, 1) - 1, 0) * v_pagesize else 0 end;
    v_asc boolean := lower(btrim(coalesce(v_sortorder, ''))) = 'asc';
begin
    open v_cursor for
        select h.schemeheadid as "SchemeHeadId", h.schemename as "SchemeName", h.schemecode as "SchemeCode",
               h.schemelimit as "SchemeLimit", h.officeordernumber as "OFFICEORDERNUMBER",
               h.officeorderpath as "OFFICEORDERPATH", h.remarks as "REMARKS", h.officeordername as "OFFICEORDERNAME",
               h.createddate as "createddate", h.createdby as "createdby", h.status as "Status",
               h.reviewstatus as "reviewstatus", lms35_requesttype(h.reviewstatus) as "requesttype",
               u.firstname as "createdname", lms_userroles(h.createdby) as "RoleName",
               lms_userroles(v_userid) as "RoleNames"
          from lms45_headrows(v_schemeheadid, v_schemename, v_schemecode, v_schemelimit, v_status, v_requesttype,
                              v_createdby, v_createddate) h
          left join usermaster u on u.userid = h.createdby
         order by case when v_asc then coalesce(h.updateddate, h.createddate) end asc,
                  coalesce(h.updateddate, h.createddate) desc, h.schemeheadid desc
         limit v_size offset v_offset;
    open v_cursor1 for
        select count(*)::int as "count"
          from lms45_headrows(v_schemeheadid, v_schemename, v_schemecode, v_schemelimit, v_status, v_requesttype,
                              v_createdby, v_createddate);
    open v_cursor2 for
        select limitheadcomponentid as "LIMITHEADCOMPONENTID", headcomponent as "HEADCOMPONENT", schemeid as "SCHEMEID",
               status as "STATUS"
          from limitheadcomponent where schemeid = coalesce(v_schemeheadid, 0) and isdelete = 0
         order by limitheadcomponentid;
end $$;

-- GETEDITEDSCHEMEHEADBYID: the head as its waiting edit would make it; its components.
create or replace function geteditedschemeheadbyid(v_schemeheadid int, v_cursor inout refcursor, v_cursor1 inout refcursor)
language plpgsql as $$
declare
    v_id int := v_schemeheadid;
begin
    open v_cursor for
        select h.schemeheadid as "SchemeHeadId", coalesce(e.schemename, h.schemename) as "SchemeName",
               coalesce(e.schemecode, h.schemecode) as "SchemeCode", coalesce(e.schemelimit, h.schemelimit) as "SchemeLimit",
               coalesce(e.officeordernumber, h.officeordernumber) as "OFFICEORDERNUMBER",
               coalesce(e.officeorderpath, h.officeorderpath) as "OFFICEORDERPATH",
               coalesce(e.remarks, h.remarks) as "REMARKS", coalesce(e.officeordername, h.officeordername) as "OFFICEORDERNAME",
               h.createddate as "createddate", h.updateddate as "updateddate", h.createdby as "createdby",
               h.status as "Status", h.reviewstatus as "Reviewstatus"
          from schemeheadmaster h
          left join schemeheadmasteredit e on e.schemeheadid = h.schemeheadid
         where h.schemeheadid = v_id and h.isdelete = 0;
    open v_cursor1 for
        select limitheadcomponentid as "LIMITHEADCOMPONENTID", headcomponent as "HEADCOMPONENT", schemeid as "SCHEMEID",
               status as "STATUS"
          from limitheadcomponent where schemeid = v_id and isdelete = 0
         order by limitheadcomponentid;
end $$;

-- GETHEADCOMP: the components of a head by name (v_schemeheadsortorder asc or desc).
create or replace function getheadcomp(v_schemeheadid int, v_schemeheadsortorder text, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_desc boolean := lower(btrim(coalesce(v_schemeheadsortorder, ''))) = 'desc';
begin
    open v_cursor for
        select limitheadcomponentid as "LIMITHEADCOMPONENTID", headcomponent as "HEADCOMPONENT",
               status as "STATUS", schemeid as "SCHEMEID"
          from limitheadcomponent where schemeid = v_schemeheadid and isdelete = 0
         order by case when v_desc then lower(headcomponent) end desc, lower(headcomponent), limitheadcomponentid;
end $$;

-- DELETEHEADCOMPBYID: takes a component from its head.
create or replace function deleteheadcompbyid(v_limitheadcomponentid int, v_schemeid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    msg text;
begin
    update limitheadcomponent set isdelete = 1, updateddate = localtimestamp
     where limitheadcomponentid = v_limitheadcomponentid and schemeid = v_schemeid and isdelete = 0;
    msg := case when found then 'Component deleted successfully' else 'Component not found' end;
    open v_cursor for select msg as "Message";
end $$;

-- GETSCHEMEMASTEREXPORT: every scheme head, newest first.
create or replace function getschememasterexport(v_userid int) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select v_userid as "UserId", h.schemeheadid as "SchemeHeadId", h.schemename as "SchemeName",
               h.schemecode as "SchemeCode", h.schemelimit as "SchemeLimit",
               coalesce(h.updateddate, h.createddate) as "sortdate", cu.username as "CreatedName",
               uu.username as "Updatedby", h.updateddate as "updateddate", h.status as "Status",
               h.reviewstatus as "reviewstatus", lms35_requesttype(h.reviewstatus) as "RequestType",
               h.createdby as "createdby"
          from schemeheadmaster h
          left join usermaster cu on cu.userid = h.createdby
          left join usermaster uu on uu.userid = h.updatedby
         where h.isdelete = 0
         order by coalesce(h.updateddate, h.createddate) desc, h.schemeheadid desc;
    return next c;
end $$;

-- DELETESCHEMEBYID: a head not yet approved goes at once, an approved one waits for the checker
-- (review 7); a head that a customer has chosen stays.
create or replace function deleteschemebyid(v_schemeheadid int, v_loggedinuserid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    cur schemeheadmaster;
    msg text;
begin
    select * into cur from schemeheadmaster where schemeheadid = v_schemeheadid and isdelete = 0;
    if not found then
        msg := 'Scheme not found';
    elsif exists (select 1 from customermaster where schemeheadid = v_schemeheadid and isdelete = 0) then
        msg := 'Scheme is assigned to a customer and cannot be deleted';
    elsif cur.reviewstatus in (4, 7) then
        msg := 'Scheme has a pending request';
    elsif cur.reviewstatus in (1, 3) then
        update schemeheadmaster set isdelete = 1, status = 0, reviewstatus = 8, updatedby = v_loggedinuserid,
               updateddate = localtimestamp where schemeheadid = v_schemeheadid;
        delete from schemeheadmasteredit where schemeheadid = v_schemeheadid;
        msg := 'Scheme deleted successfully';
    else
        update schemeheadmaster set reviewstatus = 7, updatedby = v_loggedinuserid, updateddate = localtimestamp
         where schemeheadid = v_schemeheadid;
        msg := 'Scheme delete request has been sent to checker for review';
    end if;
    open v_cursor for select msg as "Message";
end $$;

-- ---------------------------------------------------------------------------------------------
-- Reports
-- ---------------------------------------------------------------------------------------------
-- The heads that the customer of an account (its id or number, plain or as stored) has chosen;
-- every head when no account is given.
create or replace function lms45_reportheads(p_account text) returns setof int
language sql stable as $$
    select h.schemeheadid from schemeheadmaster h
     where h.isdelete = 0
       and (coalesce(btrim(p_account), '') = ''
            or h.schemeheadid in (select c.schemeheadid from accountmaster a
                                    join customermaster c on c.custpkid = a.customerid
                                   where a.accountid::text = btrim(p_account) or a.accountnumber = btrim(p_account)
                                      or a.accountnumber = lms_encrypt(btrim(p_account))))
$$;

create or replace function getschemereport(v_ulbaccount text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select h.schemename as "SchemeName",
               coalesce(string_agg(c.headcomponent, ', ' order by c.limitheadcomponentid), '') as "SubSchemeName",
               to_char(h.createddate, 'DD-MM-YYYY') as "CreatedOn",
               coalesce(to_char(h.updateddate, 'DD-MM-YYYY'), '') as "ModifiedOn",
               coalesce(sum(c.utilizedamount), 0)::text as "UtilizedAmount",
               count(c.limitheadcomponentid)::int as "NoOfSubscheme"
          from schemeheadmaster h
          left join limitheadcomponent c on c.schemeid = h.schemeheadid and c.isdelete = 0
         where h.schemeheadid in (select lms45_reportheads(v_ulbaccount))
         group by h.schemeheadid
         order by h.schemename;
end $$;

create or replace function getsubschemereport(v_ulbaccount text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select h.schemename as "SchemeName", c.headcomponent as "SubSchemeName", h.schemelimit::text as "SchemeLimit",
               to_char(c.createddate, 'DD-MM-YYYY') as "CreatedOn",
               coalesce(to_char(c.updateddate, 'DD-MM-YYYY'), '') as "ModifiedOn"
          from schemeheadmaster h
          join limitheadcomponent c on c.schemeid = h.schemeheadid and c.isdelete = 0
         where h.schemeheadid in (select lms45_reportheads(v_ulbaccount))
         order by h.schemename, c.headcomponent;
end $$;
