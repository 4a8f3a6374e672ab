-- Budgets, business rules and work orders: api/BudgetMasterApi, api/BizRuleMasterApi and
-- api/WorkOrderApi (BudgetMasterOrclBAL, BizRuleMasterOrclBAL, WorkOrderOrclBAL).
--
-- Budgets (budgetmaster) follow the maker-checker numbers of the other masters: the maker saves
-- with review status 1 (add) or 4 (edit), the checker (UDPBUDGETAUTHORIZE) answers 2 (approved,
-- status 1) or 3 (rejected, status 0), to an edit 5 or 6; the edit of an approved budget waits in
-- budgetmasteredit until it is approved. One budget a financial year. A budget's estimate gives
-- each ULB account its share
-- (budgetestimatedetail). A sanction of an approved budget (budgetsanction) waits for the same
-- checker; its ULB limits are the ULB area's ulblimitdetail rows (db/35_ulbs.sql), which the ULB
-- fund checker approves there. The sanctions of a budget may not exceed its amount.
--
-- Business rules (bizrulemaster) move money from a scheme's parent account to a child account
-- (or back); each run is kept in bizruleexecutiondetail. Their approval is the workflow of module
-- "Scheme Rule Execution" (approveRejectWorkflow in db/52_beneficiaries.sql).
--
-- Work orders (workordermaster) belong to a ULB, a scheme head and one of its components
-- (db/45_schemes.sql); a sub work order names its parent and the sub orders' amounts may not
-- exceed the parent's. A work order number is unique.

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------
create table if not exists budgetmaster (
    id            serial primary key,
    financialyear varchar(20) not null,
    fab           numeric(20, 2) not null default 0,   -- the allocated amount
    bsd           varchar(200),
    tax           numeric(20, 2) not null default 0,
    status        int not null default 2,              -- 1 active, 0 inactive, 2 waiting for the checker
    reviewstatus  int not null default 1,
    isdelete      int not null default 0,
    createdby     int,
    createddate   timestamp not null default localtimestamp,
    updatedby     int,
    updateddate   timestamp
);

-- The values of an edit of an approved budget, applied when the checker approves it.
create table if not exists budgetmasteredit (
    budgetid      int primary key references budgetmaster (id),
    financialyear varchar(20) not null,
    fab           numeric(20, 2) not null default 0,
    bsd           varchar(200),
    tax           numeric(20, 2) not null default 0,
    createdby     int,
    createddate   timestamp not null default localtimestamp
);

-- The estimate of a budget: each ULB account's share.
create table if not exists budgetestimatedetail (
    id                        serial primary key,
    budgetid                  int not null references budgetmaster (id),
    accountid                 int not null default 0,
    ulbid                     int,
    ulbname                   varchar(200),
    area                      varchar(50),
    areataxcollection         varchar(50),
    areawattage               varchar(50),
    population                varchar(50),
    populationtaxcollection   varchar(50),
    populationwattage         varchar(50),
    isareataxcollection       int not null default 0,
    ispopulationtaxcollection int not null default 0,
    allocationlimit           numeric(20, 2) not null default 0,
    balancelimit              numeric(20, 2) not null default 0,
    createddate               timestamp not null default localtimestamp
);
create unique index if not exists budgetestimatedetail_key on budgetestimatedetail (budgetid, accountid, coalesce(ulbid, 0));

-- A sanction (release) of part of a budget.
create table if not exists budgetsanction (
    id              serial primary key,
    budgetid        int not null references budgetmaster (id),
    sanctionamt     numeric(20, 2) not null default 0,
    fundallocation1 varchar(50),
    fundallocation2 varchar(50),
    fundallocation3 varchar(50),
    fundallocation4 varchar(50),
    tax             numeric(20, 2) not null default 0,
    status          int not null default 1,
    reviewstatus    int not null default 1,
    createdby       int,
    createddate     timestamp not null default localtimestamp,
    updatedby       int,
    updateddate     timestamp
);

-- The ULB limits a sanction makes (ADD_ULBLIMITDETAILS) keep the account and the shares they
-- were computed from.
alter table ulblimitdetail add column if not exists accountid                 int;
alter table ulblimitdetail add column if not exists area                      varchar(50);
alter table ulblimitdetail add column if not exists areataxcollection         varchar(50);
alter table ulblimitdetail add column if not exists areawattage               varchar(50);
alter table ulblimitdetail add column if not exists population                varchar(50);
alter table ulblimitdetail add column if not exists populationtaxcollection   varchar(50);
alter table ulblimitdetail add column if not exists populationwattage         varchar(50);
alter table ulblimitdetail add column if not exists isareataxcollection       int not null default 0;
alter table ulblimitdetail add column if not exists ispopulationtaxcollection int not null default 0;

create table if not exists bizrulemaster (
    ruleid          serial primary key,
    schemeid        int not null,
    transactiontype varchar(50),
    rulename        varchar(200) not null,
    fromaccounttype varchar(50),
    fromaccountid   int,
    field           varchar(50),
    condition       varchar(50),
    value           varchar(50),
    toaccounttype   varchar(50),
    toaccountid     int,
    txvalue         varchar(50),
    priority        int not null default 1,
    frequency       varchar(50),
    status          int not null default 1,      -- 1 active, 0 inactive
    parentbudgetamt varchar(50),
    childbudgetamt  varchar(50),
    transfertype    int not null default 1,      -- 1 fund transfer, 2 NEFT, 3 IMPS, 4 RTGS
    isdelete        int not null default 0,
    createdby       int,
    createddate     timestamp not null default localtimestamp,
    updatedby       int,
    updateddate     timestamp
);
create index if not exists bizrulemaster_scheme_idx on bizrulemaster (schemeid);

-- One transfer a run of a rule computed, and what became of it.
create table if not exists bizruleexecutiondetail (
    id                serial primary key,
    transactionid     varchar(30) not null unique,
    ruleid            int not null references bizrulemaster (ruleid),
    schemeid          int,
    fromaccountid     int,
    toaccountid       int,
    transactionamount numeric(20, 2) not null default 0,
    isfailed          int not null default 0,
    executiondetail   varchar(300),
    parentbalance     numeric(20, 2),
    childbalance      numeric(20, 2),
    transfertype      int,
    refrencenumber    varchar(50),
    batchid           bigint,
    postingstatus     varchar(5),
    transactionstatus varchar(5),
    createdby         int,
    createddate       timestamp not null default localtimestamp
);

create table if not exists workordermaster (
    workorderid           serial primary key,
    workordernumber       varchar(100) not null,
    amount                numeric(20, 2) not null default 0,
    releasedamount        numeric(20, 2) not null default 0,
    schemeid              int,
    subschemeid           int,
    ulb                   varchar(200),
    ulbid                 int,
    ulbchildid            int,
    workordercreateby     varchar(200),
    workorderapplicableby varchar(200),
    isshgapplicable       int not null default 0,
    shgid                 varchar(50),
    workorderlettername   varchar(300),
    workorderletterpath   varchar(500),
    wardid                int,
    worktype              varchar(100),
    womendays             varchar(50),
    startdate             date,
    enddate               date,
    workorderstatus       int not null default 1,   -- 1 open, 2 closed
    closeworkorder        int not null default 0,
    remark                varchar(500),
    reason                varchar(500),
    parentid              int references workordermaster (workorderid),
    status                int not null default 2,
    reviewstatus          int not null default 1,
    isdelete              int not null default 0,
    createdby             int,
    createddate           timestamp not null default localtimestamp,
    updatedby             int,
    updateddate           timestamp
);
create index if not exists workordermaster_parent_idx on workordermaster (parentid);

-- What each save and delete of a work order changed (read by the reports' work order audit):
-- action 3 add, 1 edit, 2 delete.
create table if not exists workorderaudithistory (
    id          serial primary key,
    workorderid int not null references workordermaster (workorderid),
    fieldname   varchar(100) not null,
    oldvalue    text,
    newvalue    text,
    action      int not null,
    modifiedby  int,
    createddate timestamp not null default localtimestamp
);
create index if not exists workorderaudithistory_wo_idx on workorderaudithistory (workorderid);

-- ---------------------------------------------------------------------------------------------
-- Helpers
-- ---------------------------------------------------------------------------------------------
create or replace function lms55_num(p text) returns numeric
language sql immutable as $$
    select case when btrim(p) ~ '^-?[0-9]+(\.[0-9]*)?$' then btrim(p)::numeric end
$$;

-- A whole number given as text ('' and fractions allowed), as Convert.ToInt64 reads it.
create or replace function lms55_whole(p text) returns text
language sql immutable as $$
    select coalesce(round(lms55_num(p))::bigint, 0)::text
$$;

-- The admin configuration in force (its percentages), zeros when none is saved.
create or replace function lms55_adminconfig(out adminexpense numeric, out ulbaandoe numeric, out ulbiec numeric,
    out area numeric, out tax numeric, out auditvalue numeric, out populationpercentage numeric)
language sql stable as $$
    select coalesce(a.adminexpense, 0), coalesce(a.ulbaandoe, 0), coalesce(a.ulbiec, 0), coalesce(a.area, 0),
           coalesce(a.tax, 0), coalesce(a.auditvalue, 0), coalesce(a.populationpercentage, 0)
      from (select 1) d
      left join lateral (select * from admin_config_master where status = 1 order by adminid desc limit 1) a on true
$$;

-- The approved sanctions of a budget, and those still waiting.
create or replace function lms55_sanctioned(p_budgetid int, p_pending boolean default false) returns numeric
language sql stable as $$
    select coalesce(sum(sanctionamt), 0) from budgetsanction
     where budgetid = p_budgetid and (reviewstatus = 2 or (p_pending and reviewstatus = 1))
$$;

-- The ULB a user acts for: his row's ulbid, else none.
create or replace function lms55_userulb(p_userid int) returns int
language sql stable as $$
    select ulbid from usermaster where userid = p_userid
$$;

-- ---------------------------------------------------------------------------------------------
-- Budgets
-- ---------------------------------------------------------------------------------------------
create or replace function lms55_budgetrows()
returns table (id int, financialyear varchar, fab numeric, bsd varchar, tax numeric, pending numeric,
               adminexpenses numeric, allocated numeric, firstname text, updatedname text, sortdate timestamp,
               updateddate timestamp, status text, requesttype text, reviewstatus int, createdby int, updatedby int,
               createdon timestamp, canallocatefund int, statusno int)
language sql stable as $$
    select b.id, b.financialyear, b.fab, b.bsd, b.tax,
           b.fab - lms55_sanctioned(b.id),
           round(b.fab * (select adminexpense from lms55_adminconfig()) / 100, 2),
           lms55_sanctioned(b.id),
           cu.firstname, uu.firstname, b.createddate, b.updateddate,
           lms35_statustype(b.status), lms35_requesttype(b.reviewstatus), b.reviewstatus, b.createdby, b.updatedby,
           (select min(s.createddate) from budgetsanction s where s.budgetid = b.id and s.reviewstatus = 2),
           case when b.status = 1 and b.reviewstatus in (2, 4, 5, 6) and b.fab - lms55_sanctioned(b.id, true) > 0 then 1 else 0 end,
           b.status
      from budgetmaster b
      left join usermaster cu on cu.userid = b.createdby
      left join usermaster uu on uu.userid = b.updatedby
     where b.isdelete = 0
$$;

-- The list (with the count in the second cursor); the form without a user is GetBudgetDataById's.
create or replace function getbudgetmaster(v_branchid int, v_pageno int, v_pagesize int, v_financialyear text,
    v_allocatedamt text, v_tax text, v_afterdeduction text, v_createdby text, v_createddate timestamp,
    v_requesttype int, v_status int, v_amtrecieved text, v_sortorder text, v_userid int,
    v_cursor inout refcursor, v_cursor1 inout refcursor)
language plpgsql as $$
declare
    v_order text := case lower(split_part(coalesce(v_sortorder, ''), ' ', 1))
        when 'financialyear' then 'financialyear' when 'allocatedamount' then 'fab' when 'fab' then 'fab'
        when 'status' then 'status' else 'sortdate' end
        || case when lower(coalesce(v_sortorder, '')) like '% asc' then ' asc' else ' desc' end;
begin
    create temporary table if not exists lms55_budgetlist on commit drop as select * from lms55_budgetrows() where false;
    delete from lms55_budgetlist;
    insert into lms55_budgetlist
    select * from lms55_budgetrows() r
     where (coalesce(v_branchid, 0) = 0 or r.id = v_branchid)
       and (v_financialyear is null or r.financialyear ilike '%' || v_financialyear || '%')
       and (v_allocatedamt is null or r.fab::text like v_allocatedamt || '%')
       and (v_tax is null or r.tax::text like v_tax || '%')
       and (v_createddate is null or r.sortdate::date = v_createddate::date)
       and (v_requesttype is null or r.reviewstatus = v_requesttype)
       and (v_status is null or r.statusno = v_status);
    open v_cursor for execute format(
        'select id as "Id", financialyear as "financialyear", fab as "Fab", bsd as "bsd", tax as "Tax",
                pending as "Pending", adminexpenses as "adminexpenses", allocated as "Allocated",
                firstname as "FirstName", updatedname as "UpdatedName", sortdate as "sortdate",
                sortdate as "CreatedDate", updateddate as "updateddate", status as "Status",
                requesttype as "RequestType", reviewstatus as "ReviewStatus", createdby as "CreatedBy",
                updatedby as "UpdatedBy", createdon as "createdOn", canallocatefund as "canAllocateFund"
           from lms55_budgetlist order by %s, id desc offset $1 limit $2', v_order)
        using greatest(coalesce(v_pageno, 1) - 1, 0) * coalesce(v_pagesize, 100000), coalesce(v_pagesize, 100000);
    open v_cursor1 for select count(*) as "count" from lms55_budgetlist;
end $$;

create or replace function geteditedbudgetmasterbyid(v_id int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select b.id as "Id", coalesce(e.financialyear, b.financialyear) as "FinancialYear", case when e.budgetid is null then b.bsd else e.bsd end as "bsd",
               coalesce(e.fab, b.fab) as "fab", coalesce(e.tax, b.tax) as "Tax", b.createdby as "CreatedBy",
               coalesce(e.createdby, b.updatedby) as "UpdatedBy", b.status as "Status", b.reviewstatus as "ReviewStatus"
          from budgetmaster b left join budgetmasteredit e on e.budgetid = b.id
         where b.id = v_id and b.isdelete = 0;
end $$;

-- Saves a budget: a new one (id 0) or an edit. One budget a financial year.
create or replace function udpinsertupdatebudgetmaster(p_id int, p_financialyear text, p_allocatedamt text,
    p_bsd text, p_tax text, p_status int, p_reviewstatus int, p_loggedinuser int, p_createdby text,
    p_updtedby text, p_cursor inout refcursor)
language plpgsql as $$
declare
    v_id int;
    v_msg text;
begin
    if coalesce(btrim(p_financialyear), '') = '' or lms55_num(p_allocatedamt) is null then
        v_msg := 'Financial year and allocated amount are required';
    elsif exists (select 1 from budgetmaster b left join budgetmasteredit e on e.budgetid = b.id
                   where lower(btrim(p_financialyear)) in (lower(b.financialyear), lower(e.financialyear))
                     and b.isdelete = 0 and b.reviewstatus <> 3 and b.id <> coalesce(p_id, 0)) then
        v_msg := 'Budget already exists for this financial year';
    elsif coalesce(p_id, 0) = 0 then
        insert into budgetmaster (financialyear, fab, bsd, tax, status, reviewstatus, createdby)
        values (btrim(p_financialyear), lms55_num(p_allocatedamt), p_bsd, coalesce(lms55_num(p_tax), 0), 2,
                coalesce(p_reviewstatus, 1), coalesce(p_loggedinuser, lms_int(p_createdby)))
        returning id into v_id;
        v_msg := 'Budget saved successfully';
    elsif not exists (select 1 from budgetmaster where id = p_id and isdelete = 0) then
        v_msg := 'Budget not found';
    elsif lms55_sanctioned(p_id, true) > lms55_num(p_allocatedamt) then
        v_msg := 'Allocated amount is less than the amount already sanctioned';
    elsif (select reviewstatus from budgetmaster where id = p_id) in (1, 3) then
        -- not approved yet: the maker changes it in place and it waits (again) as an add
        update budgetmaster set financialyear = btrim(p_financialyear), fab = lms55_num(p_allocatedamt), bsd = p_bsd,
               tax = coalesce(lms55_num(p_tax), tax), status = 2, reviewstatus = 1,
               updatedby = coalesce(p_loggedinuser, lms_int(p_updtedby)), updateddate = localtimestamp
         where id = p_id;
        v_id := p_id;
        v_msg := 'Budget updated successfully';
    else
        insert into budgetmasteredit (budgetid, financialyear, fab, bsd, tax, createdby)
        values (p_id, btrim(p_financialyear), lms55_num(p_allocatedamt), p_bsd, coalesce(lms55_num(p_tax), 0),
                coalesce(p_loggedinuser, lms_int(p_updtedby)))
        on conflict (budgetid) do update set financialyear = excluded.financialyear, fab = excluded.fab, bsd = excluded.bsd,
               tax = excluded.tax, createdby = excluded.createdby, createddate = localtimestamp;
        update budgetmaster set reviewstatus = 4, updatedby = coalesce(p_loggedinuser, lms_int(p_updtedby)),
               updateddate = localtimestamp
         where id = p_id;
        v_id := p_id;
        v_msg := 'Budget updated successfully';
    end if;
    open p_cursor for select v_msg as "Message", v_id as "CurrentId";
end $$;

-- One ULB account's share in a budget's estimate (replaces an earlier one of the same account).
create or replace function add_estimatedetails(p_budgetid int, p_accountid int, p_area text,
    p_areataxcolloection text, p_areawattage text, p_population text, p_populationtaxcolloection text,
    p_populationwattage text, p_ulbname text, p_isareataxcolloection int, p_ispopulationtaxcolloection int,
    p_allocationlimit double precision, p_ulbid int default null, p_balancelimit double precision default null)
returns table ("Message" text)
language plpgsql as $$
declare
    v_ulb int := coalesce(nullif(p_ulbid, 0), (select ulbid from accountmaster where accountid = p_accountid),
                          (select id from ulbmaster where lower(ulbname) = lower(btrim(p_ulbname)) and isdelete = 0 limit 1));
begin
    if not exists (select 1 from budgetmaster where id = p_budgetid and isdelete = 0) then
        return query select 'Budget not found'::text;
        return;
    end if;
    delete from budgetestimatedetail where budgetid = p_budgetid and accountid = coalesce(p_accountid, 0)
       and coalesce(ulbid, 0) = coalesce(v_ulb, 0);
    insert into budgetestimatedetail (budgetid, accountid, ulbid, ulbname, area, areataxcollection, areawattage,
        population, populationtaxcollection, populationwattage, isareataxcollection, ispopulationtaxcollection,
        allocationlimit, balancelimit)
    values (p_budgetid, coalesce(p_accountid, 0), v_ulb, coalesce(p_ulbname, (select ulbname from ulbmaster where id = v_ulb)),
        p_area, p_areataxcolloection, p_areawattage, p_population, p_populationtaxcolloection, p_populationwattage,
        coalesce(p_isareataxcolloection, 0), coalesce(p_ispopulationtaxcolloection, 0),
        coalesce(p_allocationlimit, 0), coalesce(p_balancelimit, p_allocationlimit, 0));
    return query select 'Estimate saved successfully'::text;
end $$;

-- Saves a sanction of an approved budget; the sanctions may not exceed the budget.
create or replace function udpinsertupdatebudgetsanctionmaster(p_id int, p_budgetid int, p_sanctionamount text,
    p_fundallocation1 text, p_fundallocation2 text, p_fundallocation3 text, p_fundallocation4 text, p_tax numeric,
    p_status int, p_reviewstatus int, p_loggedinuser int, p_createdby text, p_updtedby text, p_cursor inout refcursor)
language plpgsql as $$
declare
    v_b budgetmaster;
    v_amt numeric := lms55_num(p_sanctionamount);
    v_id int := 0;
    v_msg text;
begin
    select * into v_b from budgetmaster where id = p_budgetid and isdelete = 0;
    if v_b.id is null then
        v_msg := 'Budget not found';
    elsif v_b.status <> 1 or v_b.reviewstatus not in (2, 4, 5, 6) then
        v_msg := 'Budget is not approved';
    elsif v_amt is null or v_amt <= 0 then
        v_msg := 'Sanction amount is required';
    elsif lms55_sanctioned(p_budgetid, true) - coalesce((select sanctionamt from budgetsanction where id = p_id), 0) + v_amt > v_b.fab then
        v_msg := 'Sanction amount exceeds the budget';
    elsif coalesce(p_id, 0) = 0 then
        insert into budgetsanction (budgetid, sanctionamt, fundallocation1, fundallocation2, fundallocation3,
                                    fundallocation4, tax, status, reviewstatus, createdby)
        values (p_budgetid, v_amt, p_fundallocation1, p_fundallocation2, p_fundallocation3, p_fundallocation4,
                coalesce(p_tax, 0), coalesce(p_status, 1), coalesce(p_reviewstatus, 1), coalesce(p_loggedinuser, lms_int(p_createdby)))
        returning id into v_id;
        v_msg := 'Sanction saved successfully';
    else
        update budgetsanction set sanctionamt = v_amt, fundallocation1 = p_fundallocation1,
               fundallocation2 = p_fundallocation2, fundallocation3 = p_fundallocation3,
               fundallocation4 = p_fundallocation4, tax = coalesce(p_tax, tax), status = coalesce(p_status, 1),
               reviewstatus = coalesce(p_reviewstatus, 1), updatedby = coalesce(p_loggedinuser, lms_int(p_updtedby)),
               updateddate = localtimestamp
         where id = p_id and budgetid = p_budgetid;
        v_id := p_id;
        v_msg := 'Sanction updated successfully';
    end if;
    open p_cursor for select v_msg as "Message", v_id as "CurrentId";
end $$;

-- A ULB's limit under a sanction: a ulblimitdetail row (db/35_ulbs.sql) waiting for the ULB fund
-- checker, its A&OE and IEC parts by the admin configuration's percentages.
create or replace function add_ulblimitdetails(p_sanctionid int, p_accountid int, p_area text,
    p_areataxcolloection text, p_areawattage text, p_population text, p_populationtaxcolloection text,
    p_populationwattage text, p_ulbname text, p_isareataxcolloection int, p_ispopulationtaxcolloection int,
    p_allocationlimit double precision)
returns table ("Message" text)
language plpgsql as $$
declare
    v_s budgetsanction;
    v_ulb int := coalesce((select ulbid from accountmaster where accountid = p_accountid),
                          (select id from ulbmaster where lower(ulbname) = lower(btrim(p_ulbname)) and isdelete = 0 limit 1));
    v_amt numeric := coalesce(p_allocationlimit, 0);
    v_cfg record;
begin
    select * into v_s from budgetsanction where id = p_sanctionid;
    if v_s.id is null or v_ulb is null then
        return query select 'Sanction or ULB not found'::text;
        return;
    end if;
    select * into v_cfg from lms55_adminconfig();
    delete from ulblimitdetail l where l.sanctionid = p_sanctionid and l.ulbid = v_ulb and l.reviewstatus = 1
       and not exists (select 1 from ulbfundallocation a where a.ulblimitdetailid = l.id)
       and not exists (select 1 from ulblimitdetailedit e where e.ulblimitdetailid = l.id);
    insert into ulblimitdetail (sanctionid, ulbid, financialyear, sanctionamount, allocatedlimit, balancelimit,
        ulbaandoelimit, ulbieclimit, status, reviewstatus, createdby, accountid, area, areataxcollection, areawattage,
        population, populationtaxcollection, populationwattage, isareataxcollection, ispopulationtaxcollection)
    values (p_sanctionid, v_ulb, (select financialyear from budgetmaster where id = v_s.budgetid), v_amt, v_amt, v_amt,
        round(v_amt * v_cfg.ulbaandoe / 100, 2), round(v_amt * v_cfg.ulbiec / 100, 2), 2, 1, v_s.createdby,
        nullif(p_accountid, 0), p_area, p_areataxcolloection, p_areawattage, p_population, p_populationtaxcolloection,
        p_populationwattage, coalesce(p_isareataxcolloection, 0), coalesce(p_ispopulationtaxcolloection, 0));
    return query select 'Limit saved successfully'::text;
end $$;

-- Deletes a budget that has no sanction yet.
create or replace function deletebudget(v_budgetid int, v_loggedinuserid int, v_reviewstatus int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_msg text;
begin
    if not exists (select 1 from budgetmaster where id = v_budgetid and isdelete = 0) then
        v_msg := 'Budget not found';
    elsif exists (select 1 from budgetsanction where budgetid = v_budgetid and reviewstatus in (1, 2)) then
        v_msg := 'Budget has sanctions and cannot be deleted';
    else
        update budgetmaster set isdelete = 1, status = 0, reviewstatus = coalesce(v_reviewstatus, 8),
               updatedby = v_loggedinuserid, updateddate = localtimestamp
         where id = v_budgetid;
        v_msg := 'Budget deleted successfully';
    end if;
    open v_cursor for select v_msg as "Message";
end $$;

-- 1 when a new budget may be made: none waits for the checker.
create or replace function addbudgetvalidation(p_result out int)
language sql stable as $$
    select case when exists (select 1 from budgetmaster where isdelete = 0 and reviewstatus in (1, 4)) then 0 else 1 end
$$;

-- The checker's answer: to the budget while it waits, else to its waiting sanctions.
create or replace function udpbudgetauthorize(p_budgetid int, p_status int, p_reviewstatus int, p_loggedinuser int,
    p_createdby text, p_updtedby text, p_cursor inout refcursor)
language plpgsql as $$
declare
    v_b budgetmaster;
    v_n int;
    v_msg text;
    v_word text := case when p_reviewstatus = 2 then 'approved' else 'rejected' end;
begin
    select * into v_b from budgetmaster where id = p_budgetid and isdelete = 0;
    if v_b.id is null then
        v_msg := 'Budget not found';
    elsif v_b.reviewstatus in (1, 4) then
        if v_b.reviewstatus = 4 and p_reviewstatus = 2 then
            update budgetmaster b set financialyear = e.financialyear, fab = e.fab, bsd = e.bsd, tax = e.tax
              from budgetmasteredit e where e.budgetid = b.id and b.id = p_budgetid;
        end if;
        delete from budgetmasteredit where budgetid = p_budgetid;
        update budgetmaster set status = case when p_reviewstatus = 2 then 1 when v_b.reviewstatus = 4 then 1 else 0 end,
               reviewstatus = case when v_b.reviewstatus = 4 then p_reviewstatus + 3 else p_reviewstatus end,
               updatedby = p_loggedinuser, updateddate = localtimestamp
         where id = p_budgetid;
        v_msg := 'Budget ' || v_word || ' successfully';
    else
        update budgetsanction set status = p_status, reviewstatus = p_reviewstatus, updatedby = p_loggedinuser,
               updateddate = localtimestamp
         where budgetid = p_budgetid and reviewstatus = 1;
        get diagnostics v_n = row_count;
        if v_n = 0 then
            v_msg := 'Nothing of this budget waits for approval';
        else
            if p_reviewstatus <> 2 then
                -- The limits of a rejected sanction go with it.
                update ulblimitdetail set status = 0, reviewstatus = 3, isdelete = 1, updatedby = p_loggedinuser,
                       updateddate = localtimestamp
                 where reviewstatus = 1 and sanctionid in (select id from budgetsanction where budgetid = p_budgetid and reviewstatus = 3);
            end if;
            v_msg := 'Sanction ' || v_word || ' successfully';
        end if;
    end if;
    open p_cursor for select v_msg as "Message";
end $$;

-- The active ULBs' accounts with their unused limits.
create or replace function getulbaccounts(p_budgetid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select coalesce(a.accountid, 0) as "AccountId", u.ulbname as "ULBNAME", lms55_whole(u.area) as "Area",
               lms55_whole(u.population) as "Population", u.id as "ULBID", lms35_unutilized(u.id) as "BALANCELIMIT",
               (select coalesce(sum(l.ulbaandoelimit), 0) from ulblimitdetail l where l.ulbid = u.id and l.status = 1 and l.isdelete = 0) as "AEObalancelimit",
               (select coalesce(sum(l.ulbieclimit), 0) from ulblimitdetail l where l.ulbid = u.id and l.status = 1 and l.isdelete = 0) as "IECbalancelimit"
          from ulbmaster u
          left join lateral (select m.accountid from accountmaster m where m.ulbid = u.id and m.accountstatus = 1
                              order by m.accountid limit 1) a on true
         where u.isdelete = 0 and u.status = 1
         order by u.ulbname;
end $$;

-- The sanctions of a budget.
create or replace function getsanctionedbudget(v_id int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select id as "Id", sanctionamt as "SANCTIONAMT", tax as "TAX", budgetid as "BUDGETID",
               createddate as "CreatedDate", reviewstatus as "REVIEWSTATUS"
          from budgetsanction where budgetid = v_id order by id;
end $$;

create or replace function getsanctionedamt(v_id int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select sanctionamt as "sanctionamt", tax as "tax", reviewstatus as "REVIEWSTATUS", createddate as "CreatedDate"
          from budgetsanction where budgetid = v_id order by id;
end $$;

-- One sanction's header.
create or replace function getsanctionedbudgetamt(v_id int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select sanctionamt as "SanctionAmt", tax as "Tax", status as "Status", reviewstatus as "ReviewStatus",
               fundallocation1 as "FundAllocation1", fundallocation2 as "FundAllocation2",
               fundallocation3 as "FundAllocation3", fundallocation4 as "FundAllocation4", createdby as "CreatedBy"
          from budgetsanction where id = v_id;
end $$;

-- The ULB limits of a sanction.
create or replace function getsanctionedbudgetbyid(v_id int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select u.ulbname as "ULBNAME", lms55_whole(coalesce(l.area, u.area)) as "Area",
               lms55_whole(coalesce(l.population, u.population)) as "Population",
               l.populationwattage as "PopulationWattage", l.areawattage as "AreaWattage",
               coalesce(l.accountid, 0) as "AccountId", l.areataxcollection as "AreaTaxColloection",
               l.populationtaxcollection as "PopulationTaxColloection", l.isareataxcollection as "IsAreaTaxColloection",
               l.ispopulationtaxcollection as "IsPopulationTaxColloection", l.allocatedlimit as "ALLOCATIONLIMIT",
               l.balancelimit as "OUTSTANDING", l.ulbaandoelimit as "AEObalancelimit", l.ulbieclimit as "IECbalancelimit",
               case when exists (select 1 from ulbfundallocation a where a.ulbid = l.ulbid) then 0 else 1 end as "isFirstAllocation"
          from ulblimitdetail l join ulbmaster u on u.id = l.ulbid
         where l.sanctionid = v_id and l.isdelete = 0;
end $$;

-- The estimate of a budget, each ULB with its unused limit.
create or replace function getsanctionedbyid(v_id int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select coalesce(u.ulbname, e.ulbname) as "ULBNAME", lms55_whole(coalesce(e.area, u.area)) as "Area",
               lms55_whole(coalesce(e.population, u.population)) as "Population",
               e.populationwattage as "PopulationWattage", e.areawattage as "AreaWattage", e.accountid as "AccountId",
               e.areataxcollection as "AREATAXCOLLECTION", e.populationtaxcollection as "POPULATIONTAXCOLLECTION",
               e.isareataxcollection as "ISAREATAXCOLLECTION", e.ispopulationtaxcollection as "ISPOPULATIONTAXCOLLECTION",
               e.allocationlimit as "ALLOCATIONLIMIT", lms35_unutilized(e.ulbid) as "OUTSTANDING",
               (select coalesce(sum(l.ulbaandoelimit), 0) from ulblimitdetail l where l.ulbid = e.ulbid and l.status = 1 and l.isdelete = 0) as "AEObalancelimit",
               (select coalesce(sum(l.ulbieclimit), 0) from ulblimitdetail l where l.ulbid = e.ulbid and l.status = 1 and l.isdelete = 0) as "IECbalancelimit",
               case when exists (select 1 from ulbfundallocation a where a.ulbid = e.ulbid) then 0 else 1 end as "isFirstAllocation"
          from budgetestimatedetail e left join ulbmaster u on u.id = e.ulbid
         where e.budgetid = v_id;
end $$;

-- Each ULB's limit under a sanction with its IEC and A&OE parts.
create or replace function getsanctionedamtbyid(v_id int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select l.allocatedlimit as "ALLOCATIONLIMIT", l.ulbieclimit as "IEC", l.ulbaandoelimit as "AOE", u.ulbname as "ULBNAME"
          from ulblimitdetail l join ulbmaster u on u.id = l.ulbid
         where l.sanctionid = v_id and l.isdelete = 0;
end $$;

-- The admin configuration's percentages and what of the budget (its id as text) is not sanctioned.
create or replace function getadminbudgetpercentage(v_id text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select c.adminexpense as "ADMINEXPENSE", c.ulbaandoe as "ULBAANDOE", c.ulbiec as "ULBIEC",
               coalesce((select b.fab - lms55_sanctioned(b.id, true) from budgetmaster b where b.id = lms_int(v_id)), 0)::text
                   as "RemainingAllocatedAmount",
               c.area as "AREA", c.tax as "TAX", c.auditvalue as "AUDITVALUE", c.populationpercentage as "POPULATIONPERCENTAGE"
          from lms55_adminconfig() c;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Work orders
-- ---------------------------------------------------------------------------------------------
-- The amount the sub work orders of a work order take.
create or replace function lms55_subtotal(p_workorderid int, p_except int default 0) returns numeric
language sql stable as $$
    select coalesce(sum(amount), 0) from workordermaster
     where parentid = p_workorderid and isdelete = 0 and workorderid <> coalesce(p_except, 0)
$$;

-- Keeps what a save changed: the fields whose values differ between the two rows.
create or replace function lms55_woaudit(p_old workordermaster, p_new workordermaster, p_action int, p_by int) returns void
language sql as $$
    insert into workorderaudithistory (workorderid, fieldname, oldvalue, newvalue, action, modifiedby)
    select p_new.workorderid, f.name, f.o, f.n, p_action, p_by
      from (values ('WorkOrderNumber', p_old.workordernumber::text, p_new.workordernumber::text),
                   ('Amount', p_old.amount::text, p_new.amount::text),
                   ('SchemeId', p_old.schemeid::text, p_new.schemeid::text),
                   ('SubSchemeId', p_old.subschemeid::text, p_new.subschemeid::text),
                   ('ULB', p_old.ulb::text, p_new.ulb::text),
                   ('WardId', p_old.wardid::text, p_new.wardid::text),
                   ('WorkType', p_old.worktype::text, p_new.worktype::text),
                   ('WOMenDays', p_old.womendays::text, p_new.womendays::text),
                   ('StartDate', p_old.startdate::text, p_new.startdate::text),
                   ('EndDate', p_old.enddate::text, p_new.enddate::text),
                   ('WorkOrderStatus', p_old.workorderstatus::text, p_new.workorderstatus::text),
                   ('Remark', p_old.remark::text, p_new.remark::text),
                   ('IsDelete', p_old.isdelete::text, p_new.isdelete::text)) f(name, o, n)
     where f.o is distinct from f.n
$$;

-- Saves a work order (id 0: a new one; a parent id: a new sub work order of it).
create or replace function udpinsertupdateworkordermaster(p_workorderid int, p_workordernumber text, p_amount text,
    p_schemeid text, p_subschemeid text, p_ulb text, p_reviewstatus int, p_workorderstatus text,
    p_workordercreateby text, p_workorderapplicableby text, p_isshgapplicable int, p_shgid text,
    p_workorderlettername text, p_workorderletterpath text, p_wardid text, p_worktype text, p_womendays text,
    p_startdate text, p_enddate text, p_loggedinuser int, p_createdby text, p_updtedby text, p_closeworkorder int,
    p_remark text, p_parentid int, p_reason text, p_cursor inout refcursor)
language plpgsql as $$
declare
    v_amt numeric := lms55_num(p_amount);
    v_parent workordermaster;
    v_user int := coalesce(p_loggedinuser, lms_int(p_createdby));
    v_ulb int;
    v_id int := 0;
    v_err int := 1;
    v_msg text;
    v_old workordermaster;
    v_new workordermaster;
begin
    v_ulb := coalesce(lms_int(p_ulb), (select id from ulbmaster where lower(ulbname) = lower(btrim(p_ulb)) and isdelete = 0 limit 1),
                      lms55_userulb(v_user));
    if coalesce(p_parentid, 0) > 0 then
        select * into v_parent from workordermaster where workorderid = p_parentid and isdelete = 0;
    end if;
    if coalesce(btrim(p_workordernumber), '') = '' or v_amt is null then
        v_msg := 'Work order number and amount are required';
    elsif exists (select 1 from workordermaster where lower(workordernumber) = lower(btrim(p_workordernumber))
                     and isdelete = 0 and workorderid <> coalesce(p_workorderid, 0)) then
        v_msg := 'Work order number already exists';
    elsif coalesce(p_parentid, 0) > 0 and v_parent.workorderid is null then
        v_msg := 'Parent work order not found';
    elsif v_parent.workorderid is not null and lms55_subtotal(v_parent.workorderid) + v_amt > v_parent.amount then
        v_msg := 'Sub work order amounts exceed the work order amount';
    elsif lms_todate(p_startdate) > lms_todate(p_enddate) then
        v_msg := 'End date is before the start date';
    elsif coalesce(p_workorderid, 0) = 0 then
        insert into workordermaster (workordernumber, amount, schemeid, subschemeid, ulb, ulbid, ulbchildid,
            workordercreateby, workorderapplicableby, isshgapplicable, shgid, workorderlettername, workorderletterpath,
            wardid, worktype, womendays, startdate, enddate, workorderstatus, closeworkorder, remark, reason, parentid,
            status, reviewstatus, createdby)
        select btrim(p_workordernumber), v_amt, coalesce(lms_int(p_schemeid), v_parent.schemeid),
            coalesce(lms_int(p_subschemeid), v_parent.subschemeid),
            coalesce((select ulbname from ulbmaster where id = v_ulb), p_ulb), coalesce(v_ulb, v_parent.ulbid),
            coalesce((to_jsonb(u) ->> 'ulbchildid')::int, v_parent.ulbchildid),
            p_workordercreateby, p_workorderapplicableby, coalesce(p_isshgapplicable, 0), p_shgid, p_workorderlettername,
            p_workorderletterpath, lms_int(p_wardid), p_worktype, p_womendays, lms_todate(p_startdate), lms_todate(p_enddate),
            case when coalesce(p_closeworkorder, 0) = 1 then 2 else coalesce(lms_int(p_workorderstatus), 1) end,
            coalesce(p_closeworkorder, 0), p_remark, p_reason, nullif(p_parentid, 0), 2, coalesce(p_reviewstatus, 1), v_user
        from (select 1) d left join usermaster u on u.userid = v_user
        returning workorderid into v_id;
        select * into v_new from workordermaster where workorderid = v_id;
        perform lms55_woaudit(null::workordermaster, v_new, 3, v_user);
        v_err := 0;
        v_msg := case when v_parent.workorderid is null then 'Work order saved successfully' else 'Sub work order saved successfully' end;
    elsif not exists (select 1 from workordermaster where workorderid = p_workorderid and isdelete = 0) then
        v_msg := 'Work order not found';
    elsif lms55_subtotal(p_workorderid) > v_amt then
        v_msg := 'Amount is less than the sub work orders take';
    else
        select * into v_old from workordermaster where workorderid = p_workorderid;
        update workordermaster set workordernumber = btrim(p_workordernumber), amount = v_amt,
               schemeid = coalesce(lms_int(p_schemeid), schemeid), subschemeid = coalesce(lms_int(p_subschemeid), subschemeid),
               ulb = coalesce((select ulbname from ulbmaster where id = v_ulb), p_ulb, ulb), ulbid = coalesce(v_ulb, ulbid),
               workordercreateby = p_workordercreateby, workorderapplicableby = p_workorderapplicableby,
               isshgapplicable = coalesce(p_isshgapplicable, 0), shgid = p_shgid,
               workorderlettername = coalesce(nullif(p_workorderlettername, ''), workorderlettername),
               workorderletterpath = coalesce(nullif(p_workorderletterpath, ''), workorderletterpath),
               wardid = lms_int(p_wardid), worktype = p_worktype, womendays = p_womendays,
               startdate = lms_todate(p_startdate), enddate = lms_todate(p_enddate),
               workorderstatus = case when coalesce(p_closeworkorder, 0) = 1 then 2 else coalesce(lms_int(p_workorderstatus), workorderstatus) end,
               closeworkorder = coalesce(p_closeworkorder, 0), remark = p_remark, reason = p_reason,
               reviewstatus = coalesce(p_reviewstatus, 4), updatedby = v_user, updateddate = localtimestamp
         where workorderid = p_workorderid;
        select * into v_new from workordermaster where workorderid = p_workorderid;
        perform lms55_woaudit(v_old, v_new, 1, v_user);
        v_id := p_workorderid;
        v_err := 0;
        v_msg := 'Work order updated successfully';
    end if;
    open p_cursor for select v_msg as "Message", v_err as "IsError", v_id as "CurrentId";
end $$;

-- The name (as stored) of a self-help group a work order names: a payee (db/50_payees.sql).
create or replace function lms55_shgname(p_shgid text) returns text
language plpgsql stable as $$
declare
    v text;
begin
    if lms_int(p_shgid) is null or not lms_hascolumn('payeemaster', 'payeename') then
        return null;
    end if;
    execute 'select payeename::text from payeemaster where payeeid = $1' into v using lms_int(p_shgid);
    return v;
end $$;

create or replace function lms55_workorderrows(p_userid int)
returns table (workorderid int, workordernumber varchar, amount numeric, releasedamount numeric, subtotal numeric,
               schemeid int, schemename text, subschemeid int, subschemename text, lettername varchar, letterpath varchar,
               isshgapplicable int, ulb varchar, ulbid int, ulbchildid int, shgid varchar, shgname text,
               workordercreateby varchar, workorderapplicableby varchar, status text, reviewstatus int, requesttype text,
               createdname text, createdby int, updatedby int, sortdate timestamp, updateddate timestamp, wardid int,
               wardname text, worktype varchar, womendays varchar, parentid int, workorderstatus int, startdate date,
               enddate date, cancreatesubwo int, closeworkorder int, remark varchar, reason varchar)
language plpgsql stable as $$
declare
    v_ulb int := lms55_userulb(p_userid);
    v_cust int := lms_usercustomer(p_userid);
begin
    return query
    select w.workorderid, w.workordernumber, w.amount, w.releasedamount, lms55_subtotal(w.workorderid),
           w.schemeid, h.schemename::text, w.subschemeid, c.headcomponent::text, w.workorderlettername, w.workorderletterpath,
           w.isshgapplicable, coalesce(m.ulbname, w.ulb), w.ulbid, w.ulbchildid, w.shgid, lms55_shgname(w.shgid),
           w.workordercreateby, w.workorderapplicableby, lms35_statustype(w.status), w.reviewstatus,
           lms35_requesttype(w.reviewstatus), u.firstname, w.createdby, w.updatedby, w.createddate, w.updateddate,
           w.wardid, wd.wardname::text, w.worktype, w.womendays, w.parentid, w.workorderstatus, w.startdate, w.enddate,
           case when w.parentid is null and w.closeworkorder = 0 and w.amount > lms55_subtotal(w.workorderid) then 1 else 0 end,
           w.closeworkorder, w.remark, w.reason
      from workordermaster w
      left join schemeheadmaster h on h.schemeheadid = w.schemeid
      left join limitheadcomponent c on c.limitheadcomponentid = w.subschemeid
      left join ulbmaster m on m.id = w.ulbid
      left join wardmaster wd on wd.wardid = w.wardid
      left join usermaster u on u.userid = w.createdby
     where w.isdelete = 0
       and (v_ulb is null or w.ulbid = v_ulb)
       and (v_ulb is not null or coalesce(v_cust, 0) = 0 or m.customerid is null or m.customerid = v_cust);
end $$;

create or replace function getworkorderdata(v_userid int, v_workorderid int, v_pageno int, v_pagesize int,
    v_workordernumber text, v_schemename text, v_ulb text, v_status text, v_requesttype int, v_createdby text,
    v_createddate timestamp, v_sortorder text, v_cursor inout refcursor, v_cursor1 inout refcursor)
language plpgsql as $$
declare
    v_order text := case lower(split_part(coalesce(v_sortorder, ''), ' ', 1))
        when 'workordernumber' then 'workordernumber' when 'amount' then 'amount' when 'schemename' then 'schemename'
        when 'ulb' then 'ulb' when 'status' then 'status' else 'sortdate' end
        || case when lower(coalesce(v_sortorder, '')) like '% asc' then ' asc' else ' desc' end;
begin
    create temporary table if not exists lms55_wolist on commit drop as select * from lms55_workorderrows(0) where false;
    delete from lms55_wolist;
    insert into lms55_wolist
    select * from lms55_workorderrows(v_userid) r
     where (coalesce(v_workorderid, 0) = 0 or r.workorderid = v_workorderid)
       and (v_workordernumber is null or r.workordernumber ilike '%' || v_workordernumber || '%')
       and (v_schemename is null or r.schemename ilike '%' || v_schemename || '%')
       and (v_ulb is null or r.ulb ilike '%' || v_ulb || '%')
       and (v_status is null or r.status ilike v_status || '%' or r.workorderstatus::text = v_status)
       and (v_requesttype is null or r.reviewstatus = v_requesttype)
       and (v_createdby is null or r.createdname = v_createdby)
       and (v_createddate is null or r.sortdate::date = v_createddate::date);
    open v_cursor for execute format(
        'select workorderid as "WorkOrderId", workordernumber as "WorkOrderNumber", amount as "Amount",
                releasedamount as "RELEASEDAMOUNT", subtotal as "SubWorkOrderTotalAmount", schemeid as "SchemeId",
                schemename as "SchemeName", subschemeid as "SubSchemeId", subschemename as "SubSchemeName",
                lettername as "WorkOrderLetterName", isshgapplicable as "IsSHGApplicable", ulb as "ULB", shgid as "SHGId",
                shgname as "SHGName", workordercreateby as "WorkOrderCreateBy", workorderapplicableby as "WorkOrderApplicableBy",
                status as "Status", reviewstatus as "ReviewStatus", requesttype as "RequestType", createdname as "CreatedName",
                sortdate as "sortdate", wardid as "WardId", wardname as "WardName", worktype as "WorkType",
                womendays as "WOMenDays", parentid as "ParentId", workorderstatus as "WorkOrderStatus",
                startdate as "StartDate", enddate as "EndDate", cancreatesubwo as "CANCREATESUBWO"
           from lms55_wolist order by %s, workorderid desc offset $1 limit $2', v_order)
        using greatest(coalesce(v_pageno, 1) - 1, 0) * coalesce(nullif(v_pagesize, 0), 100000), coalesce(nullif(v_pagesize, 0), 100000);
    open v_cursor1 for select count(*) as "count" from lms55_wolist;
end $$;

-- One work order (GetWorkOrderById).
create or replace function getworkorderbyid(v_workorderid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select w.workorderid as "WorkOrderId", w.workordernumber as "WorkOrderNumber", w.amount as "Amount",
               w.workorderlettername as "WorkOrderLetterName", w.workorderletterpath as "WorkOrderLetterPath",
               w.ulb as "ULB", w.schemeid as "SchemeId", w.subschemeid as "SubSchemeId",
               w.workordercreateby as "WorkOrderCreateBy", w.workorderapplicableby as "WorkOrderApplicableBy",
               w.isshgapplicable as "IsSHGApplicable", w.shgid as "SHGId", w.workorderstatus as "WorkOrderStatus",
               w.createdby as "CreatedBy", w.createddate as "CreatedDate", w.updatedby as "UpdatedBy", w.updateddate as "UpdatedDate"
          from workordermaster w where w.workorderid = v_workorderid and w.isdelete = 0;
end $$;

-- A work order for editing; with v_isSubWO the form of a new sub work order of it.
create or replace function geteditedworkorderbyid(v_workorder int, v_issubwo int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select w.workorderid as "WorkOrderId", w.workordernumber as "WorkOrderNumber",
               case when v_issubwo = 1 then w.amount - lms55_subtotal(w.workorderid) else w.amount end as "Amount",
               w.workordercreateby as "WorkOrderCreateBy", w.workorderapplicableby as "WorkOrderApplicableBy",
               w.schemeid as "SchemeId", h.schemename as "SchemeName", w.workorderlettername as "WorkOrderLetterName",
               w.workorderletterpath as "WorkOrderLetterPath", w.subschemeid as "SubSchemeId", c.headcomponent as "SubSchemeName",
               w.shgid as "SHGId", lms55_shgname(w.shgid) as "SHGName", w.isshgapplicable as "IsSHGApplicable",
               coalesce(m.ulbname, w.ulb) as "ULBNAME", w.wardid as "WardId", w.worktype as "WorkType", w.womendays as "WOMenDays",
               w.startdate as "StartDate", w.enddate as "EndDate",
               w.createdby as "CreatedBy", w.closeworkorder as "CloseWorkOrder", w.remark as "Remark",
               w.workorderstatus as "WorkOrderStatus", case when v_issubwo = 1 then w.workorderid else w.parentid end as "ParentId",
               w.reason as "Reason", w.reviewstatus as "ReviewStatus", null::text as "SubWorkOrderNumber",
               w.ulbid as "ULBID", w.ulbchildid as "ULBCHILDID"
          from workordermaster w
          left join schemeheadmaster h on h.schemeheadid = w.schemeid
          left join limitheadcomponent c on c.limitheadcomponentid = w.subschemeid
          left join ulbmaster m on m.id = w.ulbid
         where w.workorderid = v_workorder and w.isdelete = 0;
end $$;

create or replace function getcreatednupateddateofworkordermaster(v_workorderid int, v_cursor inout refcursor,
    v_cursor1 inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select u.firstname as "FirstName", u.lastname as "LastName", w.createddate as "CreatedDate"
          from workordermaster w join usermaster u on u.userid = w.createdby where w.workorderid = v_workorderid;
    open v_cursor1 for
        select u.firstname as "FirstName", u.lastname as "LastName", w.updateddate as "UpdatedDate"
          from workordermaster w join usermaster u on u.userid = w.updatedby
         where w.workorderid = v_workorderid and w.updateddate is not null;
end $$;

-- Deletes a work order that has no sub work orders and has released nothing.
create or replace function deleteworkorder(v_workorderid int, v_loggedinuserid int, v_reviewstatus int,
    v_cursor inout refcursor)
language plpgsql as $$
declare
    v_msg text;
begin
    if not exists (select 1 from workordermaster where workorderid = v_workorderid and isdelete = 0) then
        v_msg := 'Work order not found';
    elsif exists (select 1 from workordermaster where parentid = v_workorderid and isdelete = 0) then
        v_msg := 'Work order has sub work orders and cannot be deleted';
    elsif (select releasedamount from workordermaster where workorderid = v_workorderid) > 0 then
        v_msg := 'Work order has released payments and cannot be deleted';
    else
        insert into workorderaudithistory (workorderid, fieldname, oldvalue, newvalue, action, modifiedby)
        values (v_workorderid, 'IsDelete', '0', '1', 2, v_loggedinuserid);
        update workordermaster set isdelete = 1, status = 0, reviewstatus = coalesce(v_reviewstatus, 8),
               updatedby = v_loggedinuserid, updateddate = localtimestamp
         where workorderid = v_workorderid;
        v_msg := 'Work order deleted successfully';
    end if;
    open v_cursor for select v_msg as "Message";
end $$;

-- The sub work orders of a work order.
create or replace function getsubwodata(p_workorderid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select workordernumber as "WorkOrderNumber", amount as "Amount" from workordermaster
         where parentid = p_workorderid and isdelete = 0 order by workorderid;
end $$;

-- The components of a scheme head (db/45_schemes.sql).
create or replace function getsubschemes(v_schemeid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    if to_regclass('limitheadcomponent') is null then
        open v_cursor for select null::int as "LIMITHEADCOMPONENTID", null::text as "HEADCOMPONENT" where false;
        return;
    end if;
    open v_cursor for execute
        'select limitheadcomponentid as "LIMITHEADCOMPONENTID", headcomponent as "HEADCOMPONENT"
           from limitheadcomponent where schemeid = $1 and isdelete = 0 order by headcomponent'
        using v_schemeid;
end $$;

-- The wards of the user's ULB (every ward for a user bound to none).
create or replace function getallward(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_ulb int := lms55_userulb(v_userid);
begin
    open v_cursor for
        select wardid as "WardId", wardnumber as "WARDNUMBER" from wardmaster
         where isdelete = 0 and status = 1 and (v_ulb is null or ulbid = v_ulb) order by wardnumber;
end $$;

-- The name of the user's ULB ('' for a user bound to none).
create or replace function getulbname(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select coalesce((select m.ulbname from ulbmaster m where m.id = lms55_userulb(v_userid)), '')::text as "ULBNAME";
end $$;

-- The self-help groups (payees marked as such by the payees area) a work order can name.
create or replace function getshgapplicable(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    if lms_hascolumn('payeemaster', 'payeeid') and lms_hascolumn('payeemaster', 'payeename') and lms_hascolumn('payeemaster', 'isshg') then
        open v_cursor for execute
            'select payeeid as "PAYEEID", payeename as "PAYEENAME" from payeemaster where isshg = 1 order by payeeid';
    else
        open v_cursor for select null::int as "PAYEEID", null::text as "PAYEENAME" where false;
    end if;
end $$;

-- The user's ULB: its account, balance, limits and what work orders of each scheme head take.
create or replace function getworkorderulblimit(p_userid text, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_ulb int := lms55_userulb(lms_int(p_userid));
begin
    open v_cursor for
        with heads as (
            select w.schemeid, row_number() over (order by w.schemeid) as n, sum(w.amount) as wo, sum(w.releasedamount) as used
              from workordermaster w where w.ulbid = v_ulb and w.isdelete = 0 and w.parentid is null group by w.schemeid)
        select coalesce(a.accountid, 0) as "AccountId", m.ulbname as "Ulbname", coalesce(a.currentbalance, 0) as "CurrentBalance",
               coalesce((select sum(f.amount) from ulbfundallocation f where f.ulbid = m.id), 0) as "TotalAllocatedBalance",
               lms35_unutilized(m.id) as "SanctionedAllocatedBalance",
               coalesce((select used from heads where n = 3), 0) as "schemeCUtilization",
               coalesce((select used from heads where n = 2), 0) as "schemeBUtilization",
               coalesce((select used from heads where n = 1), 0) as "schemeAUtilization",
               coalesce((select wo from heads where n = 3), 0) as "SchemeCWOUtilization",
               coalesce((select wo from heads where n = 2), 0) as "SchemeBWOUtilization",
               coalesce((select wo from heads where n = 1), 0) as "SchemeAWOUtilization"
          from ulbmaster m
          left join lateral (select x.accountid, x.currentbalance from accountmaster x where x.ulbid = m.id
                              order by x.accountid limit 1) a on true
         where m.id = v_ulb;
end $$;

-- The branch export that the work orders' export route answers (GetBranchMasterExport).
create or replace function getbranchmasterforexport(v_branchid int, v_bankname text, v_branchname text,
    v_branchcode text, v_biccode text, v_createdby text, v_createddate timestamp, v_requesttype int, v_status int,
    v_corespondentbank text, v_sortorder text, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select b.branchid as "BranchId", b.branchname as "BranchName", b.correspondentbank as "CorrespondentBank",
               b.bankname as "BankName", b.branchcode as "BranchCode", b.biccode as "BICCode", b.micrcode as "MICRCode",
               b.ifsccode as "IFSCCode", c.countryname as "countryname", s.statename as "statename", ci.cityname as "CityName",
               coalesce(b.countryid, 0) as "CountryId", coalesce(b.stateid, 0) as "StateId", coalesce(b.cityid, 0) as "CityId",
               b.address1 as "Address1", b.address2 as "Address2",
               case when exists (select 1 from accountmaster a where a.branchid = b.branchid) then 'True' else 'False' end as "IsBranchExistInAccount",
               u.firstname as "FirstName", b.createddate as "sortdate", uu.firstname as "UpdatedName", b.updateddate as "updateddate",
               lms35_statustype(b.status) as "BranchStatus", lms35_requesttype(b.reviewstatus) as "RequestType",
               b.reviewstatus as "ReviewStatus", b.createdby as "CreatedBy", b.isrtgsenable as "ISRTGSENABLE"
          from branchmaster b
          left join countrymaster c on c.countryid = b.countryid
          left join statemaster s on s.stateid = b.stateid
          left join citymaster ci on ci.cityid = b.cityid
          left join usermaster u on u.userid = b.createdby
          left join usermaster uu on uu.userid = b.updatedby
         where coalesce(b.isdelete, 0) = 0
           and (coalesce(v_branchid, 0) = 0 or b.branchid = v_branchid)
           and (v_bankname is null or b.bankname ilike '%' || v_bankname || '%')
           and (v_branchname is null or b.branchname ilike '%' || v_branchname || '%')
           and (v_branchcode is null or b.branchcode ilike '%' || v_branchcode || '%')
           and (v_biccode is null or b.biccode ilike '%' || v_biccode || '%')
           and (v_corespondentbank is null or b.correspondentbank ilike '%' || v_corespondentbank || '%')
           and (v_status is null or b.status = v_status)
           and (v_requesttype is null or b.reviewstatus = v_requesttype)
           and (v_createddate is null or b.createddate::date = v_createddate::date)
         order by b.createddate desc, b.branchid desc;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Business rules
-- ---------------------------------------------------------------------------------------------
-- The plain number of an account (the core system's, as the gateway knows it), else as stored.
create or replace function lms55_accountno(p_accountid int) returns text
language sql stable as $$
    select coalesce((select f.foracid from finaclegam f where lms_encrypt(f.foracid) = a.accountnumber limit 1), a.accountnumber)
      from accountmaster a where a.accountid = p_accountid
$$;

-- A rule's workflow as the list reads it: "action:user:stage,..|status|stage it waits at|1 when
-- the user may act there" ('' before it is sent for approval).
create or replace function lms55_ruleworkflow(p_ruleid int, p_customerid int, p_userid int) returns text
language plpgsql stable as $$
declare
    v_steps text;
    v_wait int;
    v_name text;
    v_can int;
begin
    select string_agg(a.action || ':' || a.userid || ':' || a.stagenumber, ',' order by a.id) into v_steps
      from workflowaction a where a.modulename = 'Scheme Rule Execution' and a.moduleprimarykey = p_ruleid;
    if v_steps is null then return ''; end if;
    select w.stagenumber, w.workflowstagename into v_wait, v_name from workflowrecordstatus w
     where w.modulename = 'Scheme Rule Execution' and w.moduleprimarykey = p_ruleid;
    select max(lms_wf_userinstage(s.workflowconfigid, p_userid)) into v_can
      from lms_wf_path_stages('Scheme Rule Execution', p_customerid) s where s.stagenumber = v_wait and v_wait > 0;
    return v_steps || '|' || coalesce(v_name, '') || '|' || coalesce(v_wait, 0) || '|' || coalesce(v_can, 0);
end $$;

create or replace function lms55_rulecolumns(p_userid int, p_customerid int)
returns table (ruleid int, schemeid int, transactiontype varchar, rulename varchar, fromaccounttype varchar,
               fromaccountid int, field varchar, condition varchar, value varchar, toaccounttype varchar, toaccountid int,
               txvalue varchar, priority int, frequency varchar, status int, createddate timestamp, updateddate timestamp,
               parentbudgetamt varchar, childbudgetamt varchar, createdby int, updatedby int, fromaccno text,
               transfertype int, actionuserids text)
language sql stable as $$
    select r.ruleid, r.schemeid, r.transactiontype, r.rulename, r.fromaccounttype, r.fromaccountid, r.field, r.condition,
           r.value, r.toaccounttype, r.toaccountid, r.txvalue, r.priority, r.frequency, r.status, r.createddate,
           r.updateddate, r.parentbudgetamt, r.childbudgetamt, r.createdby, r.updatedby, lms55_accountno(r.fromaccountid),
           r.transfertype, lms55_ruleworkflow(r.ruleid, p_customerid, p_userid)
      from bizrulemaster r where r.isdelete = 0
$$;

-- The rules of a scheme (of one debit account, when given), by priority.
create or replace function getbizrulemaster(v_schemeid text, v_fromaccountid text, v_userid int, v_customerid int,
    v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select ruleid as "RuleId", schemeid as "SchemeId", transactiontype as "TransactionType", rulename as "RuleName",
               fromaccounttype as "FromAccountType", fromaccountid as "FromAccountId", field as "Field",
               condition as "Condition", value as "Value", toaccounttype as "ToAccountType", toaccountid as "ToAccountId",
               txvalue as "TxValue", priority as "Priority", frequency as "Frequency", status as "Status",
               createddate as "sortdate", updateddate as "UpdatedDate", parentbudgetamt as "ParentBudgetAmt",
               childbudgetamt as "ChildBudgetAmt", createdby as "CreatedBy", updatedby as "UpdatedBy",
               fromaccno as "FromAccNO", transfertype as "TransferType", actionuserids as "actionuserids"
          from lms55_rulecolumns(v_userid, v_customerid)
         where schemeid = lms_int(v_schemeid)
           and (coalesce(lms_int(v_fromaccountid), 0) = 0 or fromaccountid = lms_int(v_fromaccountid))
         order by frequency, priority, ruleid;
end $$;

create or replace function getbizrulemasterbyid(v_ruleid text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select ruleid as "RuleId", schemeid as "SchemeId", transactiontype as "TransactionType", rulename as "RuleName",
               fromaccounttype as "FromAccountType", fromaccountid as "FromAccountId", field as "Field",
               condition as "Condition", value as "Value", toaccounttype as "ToAccountType", toaccountid as "ToAccountId",
               txvalue as "TxValue", priority as "Priority", frequency as "Frequency", status as "Status",
               createddate as "CreatedDate", updateddate as "UpdatedDate", createdby as "CreatedBy",
               updatedby as "UpdatedBy", transfertype as "TransferType"
          from bizrulemaster where ruleid = lms_int(v_ruleid) and isdelete = 0;
end $$;

-- 1 when another rule of the scheme has the name.
create or replace function udpisrulenameexist(v_schemeid int, v_ruleid int, v_rulename text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select case when exists (select 1 from bizrulemaster where schemeid = v_schemeid and isdelete = 0
                                    and lower(rulename) = lower(btrim(v_rulename)) and ruleid <> coalesce(v_ruleid, 0))
                    then 1 else 0 end as "Result";
end $$;

-- Saves a rule; with several credit accounts (XML <rows><ChildAccountTable><ChildAccountId>..),
-- one rule each. Answers the id saved (the last one), 0 when the name is taken in the scheme.
create or replace function udpaddupdatebizrule(v_ruleid int, v_schemeid int, v_transactiontype text, v_rulename text,
    v_fromaccounttype text, v_fromaccountid text, v_field text, v_condition text, v_value text, v_toaccounttype text,
    v_toaccountid text, v_singlemultiacc text, v_txvalue text, v_priority int, v_frequency text, v_status text,
    v_createdby int, v_updatedby int, v_tranfertype int, v_message inout refcursor)
language plpgsql as $$
declare
    v_id int := 0;
    v_to int;
    v_st int := case when v_status in ('0', 'Inactive') then 0 else 1 end;
begin
    if exists (select 1 from bizrulemaster where schemeid = v_schemeid and isdelete = 0
                  and lower(rulename) = lower(btrim(v_rulename)) and ruleid <> coalesce(v_ruleid, 0)) then
        open v_message for select 0 as "currentId", 'Rule name already exists' as "Message";
        return;
    end if;
    for v_to in
        select lms_int(v_toaccountid) where coalesce(v_toaccountid, '') !~ '^\s*<'
        union all
        select (x.id)::int from xmltable('/rows/ChildAccountTable' passing xmlparse(document v_toaccountid)
                                         columns id text path 'ChildAccountId') x
         where v_toaccountid ~ '^\s*<'
    loop
        if coalesce(v_ruleid, 0) <> 0 and v_id = 0 then
            update bizrulemaster set schemeid = v_schemeid, transactiontype = v_transactiontype, rulename = btrim(v_rulename),
                   fromaccounttype = v_fromaccounttype, fromaccountid = lms_int(v_fromaccountid), field = v_field,
                   condition = v_condition, value = v_value, toaccounttype = v_toaccounttype, toaccountid = v_to,
                   txvalue = v_txvalue, priority = coalesce(v_priority, priority), frequency = v_frequency, status = v_st,
                   transfertype = coalesce(v_tranfertype, transfertype), updatedby = v_updatedby, updateddate = localtimestamp
             where ruleid = v_ruleid and isdelete = 0
            returning ruleid into v_id;
        else
            insert into bizrulemaster (schemeid, transactiontype, rulename, fromaccounttype, fromaccountid, field, condition,
                value, toaccounttype, toaccountid, txvalue, priority, frequency, status, transfertype, createdby)
            values (v_schemeid, v_transactiontype, btrim(v_rulename), v_fromaccounttype, lms_int(v_fromaccountid), v_field,
                v_condition, v_value, v_toaccounttype, v_to, v_txvalue, coalesce(v_priority, 1), v_frequency, v_st,
                coalesce(v_tranfertype, 1), v_createdby)
            returning ruleid into v_id;
        end if;
    end loop;
    open v_message for select coalesce(v_id, 0) as "currentId", 'Rule saved successfully' as "Message";
end $$;

create or replace function deletebizrulemaster(v_ruleid int) returns int
language plpgsql as $$
declare
    n int;
begin
    update bizrulemaster set isdelete = 1, status = 0, updateddate = localtimestamp where ruleid = v_ruleid and isdelete = 0;
    get diagnostics n = row_count;
    return n;
end $$;

-- The next priority of a scheme's rules of the frequency (the rule's own when it has one there).
create or replace function udppriorityincrement(v_ruleid int, v_frequency text, v_schemeid int, v_message inout refcursor)
language plpgsql as $$
begin
    open v_message for
        select coalesce((select priority from bizrulemaster where ruleid = v_ruleid and isdelete = 0
                            and schemeid = v_schemeid and frequency is not distinct from v_frequency),
                        (select coalesce(max(priority), 0) + 1 from bizrulemaster where schemeid = v_schemeid
                            and isdelete = 0 and frequency is not distinct from v_frequency)) as "Priority";
end $$;

create or replace function getcreatednupateddateofbizrulemaster(v_ruleid int, v_cursor1 inout refcursor,
    v_cursor2 inout refcursor)
language plpgsql as $$
begin
    open v_cursor1 for
        select coalesce(u.username, '') as "FirstName", '' as "LastName", r.createddate as "CreatedDate"
          from bizrulemaster r join usermaster u on u.userid = r.createdby where r.ruleid = v_ruleid;
    open v_cursor2 for
        select coalesce(u.username, '') as "FirstName", '' as "LastName", r.updateddate as "UpdatedDate"
          from bizrulemaster r join usermaster u on u.userid = r.updatedby
         where r.ruleid = v_ruleid and r.updateddate is not null;
end $$;

-- The rules of a scheme whose debit account is the account.
create or replace function getbizrulebyaccountid(v_schemeid text, v_parentaccountid text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select ruleid as "RuleId", rulename as "RuleName" from bizrulemaster
         where isdelete = 0 and schemeid = lms_int(v_schemeid) and fromaccountid = lms_int(v_parentaccountid)
         order by priority, ruleid;
end $$;

-- The accounts of a scheme's account link (db/45_schemes.sql) a rule can name.
create or replace function udpgetaccountforrulemaster(v_schemeid text, v_scaclinkid text, v_cursor inout refcursor)
language plpgsql as $$
begin
    if to_regclass('schemeaccountlinkrelation') is null then
        open v_cursor for select null::int as "AccountId", null::text as "AccountNumber", false as "isSelsavoAccount",
                                 null::text as "AccountType", 0 as "IsParent", null::text as "BankName" where false;
        return;
    end if;
    open v_cursor for execute
        'select a.accountid as "AccountId", lms55_accountno(a.accountid) as "AccountNumber",
                coalesce(b.correspondentbank, '''') ilike ''%selsavo%'' as "isSelsavoAccount", a.accounttype as "AccountType",
                case when min(r.parentid) = -1 then 1 else 0 end as "IsParent", coalesce(a.bankname, b.bankname) as "BankName"
           from schemeaccountlinkrelation r
           join schemeaccountlinkmaster l on l.schacclinkid = r.schacclinkid
           join accountmaster a on a.accountid = r.accountid
           left join branchmaster b on b.branchid = a.branchid
          where r.schacclinkid = $1 and ($2 = 0 or l.schemeid = $2) and l.isdelete = 0
          group by a.accountid, b.correspondentbank, b.bankname
          order by a.accountid'
        using coalesce(lms_int(v_scaclinkid), 0), coalesce(lms_int(v_schemeid), 0);
end $$;

-- A rule's accounts as the gateway knows them, and whether each is a notional pool account.
create or replace function udpgetbizruleaccountnumberlist(v_ruleid int, v_cur inout refcursor)
language plpgsql as $$
begin
    open v_cur for
        select lms55_accountno(a.accountid) as "AccountnUmber",
               case when a.mappedaccountid > 0 then '1' else '0' end as "ISNOTIONALPOOLACCOUNT"
          from bizrulemaster r join accountmaster a on a.accountid in (r.fromaccountid, r.toaccountid)
         where r.ruleid = v_ruleid;
end $$;

-- The balances of notional pool accounts (CommanCls.checkBalanceFromDb), which the bank does not
-- keep: the stored balance, by the account numbers as the rule's list gave them.
create or replace function getbalancefromaccount(p_xmldata text) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select x.no as "AccountNumber", a.currentbalance as "CurrentBalance"
          from xmltable('/rows/xmldata' passing xmlparse(document p_xmldata) columns no text path 'AccountNumber') x
          join accountmaster a on a.accountnumber in (x.no, lms_encrypt(x.no));
    return next c;
end $$;

-- Approved rules go back to "Send for approval" for their next run (the XML of approveRejectWorkflow).
create or replace function resetschemeruleworkflow(p_xmldata text) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    delete from workflowaction a using lms_wf_rows(p_xmldata) x
     where a.modulename = x.modulename and a.moduleprimarykey = x.moduleprimarykey;
    delete from workflowrecordstatus w using lms_wf_rows(p_xmldata) x
     where w.modulename = x.modulename and w.moduleprimarykey = x.moduleprimarykey;
    open c for select x.moduleprimarykey as "modulePrimaryKey" from lms_wf_rows(p_xmldata) x;
    return next c;
end $$;

-- Runs a rule once: checks it against the debit account's balance and keeps the transfer it
-- computes (failed, with the reason, when the rule is inactive, its condition does not hold or
-- the balance does not cover it). TransactionType "Percentage" takes TxValue percent of the
-- balance, any other a fixed TxValue.
create or replace function udpexecutebizrulewithschemeaclinktemp(v_ruleid int, v_schemeid int, v_transactiontype text,
    v_rulename text, v_fromaccounttype text, v_fromaccountid text, v_field text, v_condition text, v_value text,
    v_toaccounttype text, v_toaccountid text, v_txvalue text, v_priority int, v_frequency text, v_status text,
    v_createdby int, v_parentbudgetamt text, v_childbudgetamt text, v_userid int, v_message inout refcursor)
language plpgsql as $$
declare
    r bizrulemaster;
    v_from accountmaster;
    v_to accountmaster;
    v_bal numeric;
    v_val numeric;
    v_amt numeric;
    v_ok boolean;
    v_detail text := 'Passed';
    v_tid text;
    v_id int;
begin
    select * into r from bizrulemaster where ruleid = v_ruleid and isdelete = 0;
    if r.ruleid is null then
        raise exception 'Rule % not found', v_ruleid;
    end if;
    select * into v_from from accountmaster where accountid = r.fromaccountid;
    select * into v_to from accountmaster where accountid = r.toaccountid;
    v_bal := coalesce(v_from.currentbalance, 0);
    v_val := coalesce(lms55_num(r.value), 0);
    v_amt := case when r.transactiontype ilike 'percent%' then round(v_bal * coalesce(lms55_num(r.txvalue), 0) / 100, 2)
                  else coalesce(lms55_num(r.txvalue), 0) end;
    v_ok := case coalesce(r.condition, '')
                when '>' then v_bal > v_val when '>=' then v_bal >= v_val when '<' then v_bal < v_val
                when '<=' then v_bal <= v_val when '=' then v_bal = v_val when '' then true
                else v_bal >= v_val end;
    if r.status <> 1 then
        v_detail := 'Rule is inactive';
    elsif v_from.accountid is null or v_to.accountid is null then
        v_detail := 'Account not found';
    elsif v_from.accountstatus <> 1 or v_to.accountstatus <> 1 then
        v_detail := 'Account is inactive';
    elsif not v_ok then
        v_detail := 'Condition not met';
    elsif v_amt <= 0 then
        v_detail := 'Transfer amount is zero';
    elsif v_amt > v_bal then
        v_detail := 'Insufficient balance';
    end if;
    v_tid := to_char(clock_timestamp(), 'YYMMDDHH24MISS') || lpad((nextval('bizruleexecutiondetail_id_seq') % 100000)::text, 5, '0');
    insert into bizruleexecutiondetail (transactionid, ruleid, schemeid, fromaccountid, toaccountid, transactionamount,
        isfailed, executiondetail, parentbalance, childbalance, transfertype, refrencenumber, createdby)
    values (v_tid, r.ruleid, r.schemeid, r.fromaccountid, r.toaccountid, v_amt,
        case when v_detail = 'Passed' then 0 else 1 end, v_detail, v_bal, coalesce(v_to.currentbalance, 0),
        r.transfertype, 'CLMS' || v_tid, coalesce(v_userid, v_createdby))
    returning id into v_id;
    open v_message for
        select e.ruleid as "RuleId", e.schemeid as "SchemeId", r.transactiontype as "TransactionType", r.rulename as "RuleName",
               r.fromaccounttype as "FromAccountType", e.fromaccountid as "FromAccountId", r.field as "Field",
               r.condition as "Condition", r.value as "Value", r.toaccounttype as "ToAccountType",
               e.toaccountid as "ToAccountId", e.transactionamount as "TransactionAmount", r.priority as "Priority",
               r.frequency as "Frequency", e.isfailed as "IsFailed", coalesce(e.createdby, 0) as "CreatedBy",
               e.createddate as "CreatedDate", e.executiondetail as "ExecutionDetail",
               (select s.smschemename from schememaster s where s.smschemeid = e.schemeid) as "SchemeName",
               v_from.accountname as "FromAccountName", v_to.accountname as "ToAccountName",
               lms55_accountno(e.fromaccountid) as "FromAccountNumber", lms55_accountno(e.toaccountid) as "ToAccountNumber",
               e.transfertype as "transfertype", fb.ifsccode as "FromIFSCCode", tb.ifsccode as "ToIFSCCode",
               e.refrencenumber as "RefrenceNumber", e.transactionid as "TransactionId", v_from.mobilenumber as "FromMobileNumber",
               v_to.accountcode as "childACCOUNTCODE", v_to.accountaddress as "childACCOUNTADDRESS", v_to.emailid as "childEMAILID",
               v_to.mobilenumber as "childMOBILENUMBER", tb.solid as "childsolid", fb.solid as "parentsolid",
               case when r.fromaccounttype ilike 'child%' then 1 else 0 end as "IsChildToParent",
               0 as "DEBITISNOTIONALPOOLACCOUNT", null::text as "DEBITMappedAccountNumber",
               0 as "CREDITISNOTIONALPOOLACCOUNT", null::text as "CREDITMappedAccountNumber",
               null::text as "CREDITMappedAccountIFSCCode", null::text as "DEBITMappedAccountName",
               null::text as "CREDITMappedAccountName"
          from bizruleexecutiondetail e
          left join branchmaster fb on fb.branchid = v_from.branchid
          left join branchmaster tb on tb.branchid = v_to.branchid
         where e.id = v_id;
end $$;

-- The transfers of a run as queued (<rows><BizRuleFinResult><tranId>..<creditStatus>..<posting_status>..):
-- each one marked Q goes on the transaction queue (module 'Scheme Master', as the code names it).
create or replace function udpexecutebizrulewithschemeaclink(p_bizrulefinresultlist text) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    insert into transactionqueue (debitacctno, creditacctno, refno, txnamount, transparticular, tranremarks, tranid,
                                  debitifsc, creditifsc, debitaccname, creditaccname, transactionmode, modulename)
    select x.debit, x.credit, x.refno, x.amount::numeric, x.particular, x.remarks, x.tranid, fb.ifsccode, tb.ifsccode,
           fa.accountname, ta.accountname, case when x.mode = 'Fund Transfer' then 'Fund Trans' else x.mode end, 'Scheme Master'
      from xmltable('/rows/BizRuleFinResult' passing xmlparse(document p_bizrulefinresultlist)
                    columns debit text path 'debitAcctNo', credit text path 'creditAcctNo', amount text path 'txnAmount',
                            refno text path 'refNo', particular text path 'transParticular', remarks text path 'tranRemarks',
                            tranid text path 'tranId', posting text path 'posting_status', mode text path 'TransaferType') x
      join bizruleexecutiondetail e on e.transactionid = x.tranid
      left join accountmaster fa on fa.accountid = e.fromaccountid
      left join accountmaster ta on ta.accountid = e.toaccountid
      left join branchmaster fb on fb.branchid = fa.branchid
      left join branchmaster tb on tb.branchid = ta.branchid
     where x.posting = 'Q';
    update bizruleexecutiondetail e set transactionstatus = x.credit, postingstatus = x.posting,
           executiondetail = case when x.posting = 'Q' then 'Pushed To Queue' else e.executiondetail end
      from xmltable('/rows/BizRuleFinResult' passing xmlparse(document p_bizrulefinresultlist)
                    columns tranid text path 'tranId', credit text path 'creditStatus', posting text path 'posting_status') x
     where e.transactionid = x.tranid;
    open c for select count(*) as "Count" from xmltable('/rows/BizRuleFinResult' passing xmlparse(document p_bizrulefinresultlist)
                                                        columns tranid text path 'tranId') x;
    return next c;
end $$;

-- The runs of the rules of the user's customer (every run for a bank user), newest first.
create or replace function rulesummaryreportslist(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_cust int := lms_usercustomer(v_userid);
begin
    open v_cursor for
        select e.ruleid as "RuleId", e.schemeid as "SchemeId", r.transactiontype as "TransactionType", r.rulename as "RuleName",
               r.fromaccounttype as "FromAccountType", e.fromaccountid as "FromAccountId", r.field as "Field",
               r.condition as "Condition", r.value as "Value", r.toaccounttype as "ToAccountType", e.toaccountid as "ToAccountId",
               e.transactionamount as "TransactionAmount", r.priority as "Priority", r.frequency as "Frequency",
               e.isfailed as "IsFailed", coalesce(e.createdby, 0) as "CreatedBy", e.createddate as "CreatedDate",
               e.executiondetail as "ExecutionDetail",
               (select s.smschemename from schememaster s where s.smschemeid = e.schemeid) as "SchemeName",
               fa.accountname as "FromAccountName", ta.accountname as "ToAccountName",
               e.parentbalance as "ParentBalance", e.childbalance as "ChildBalance"
          from bizruleexecutiondetail e
          join bizrulemaster r on r.ruleid = e.ruleid
          left join accountmaster fa on fa.accountid = e.fromaccountid
          left join accountmaster ta on ta.accountid = e.toaccountid
         where coalesce(v_cust, 0) = 0 or fa.customerid = v_cust
         order by e.createddate desc, e.id desc;
end $$;
