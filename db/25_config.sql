-- Configuration and roles: api/RoleMasterApi, api/SiteConfigration, api/AdminConfigMasterApi,
-- api/OTPTemplateConfigMasterApi, api/BODNEODConfigMasterApi, api/WorkFlowConfigApi.
--
-- Tables of this area, for the areas that read them:
--   rolemaster (created in 20_users.sql; extended here), rolemodulemapping (a role's privileges on
--   a module), rolemasteraudit (what role saves and deletes changed), menumaster and modulemaster
--   (seeded lookups; modulemaster.modulename is the name the code passes as "moduleName", and
--   isworkflow marks the modules a workflow can be configured for), workflowconfig (one row per
--   stage of a module's workflow for a customer; workflowparamaters keeps the "[roleName:A,B]"
--   text the code sends) and workflowconfigrole (the roles of a stage, resolved from those names),
--   siteconfiguration, admin_config_master / adminconfigeditmaster, bodeodconfigmaster /
--   bodeodconfigmasteredited, otptemplateconfig.
-- Review statuses follow the code's maker/checker numbers: 1 new, 4 edit, 7 delete (pending);
-- 2, 5, 8 approved; 3, 6, 9 rejected.

-- ---------------------------------------------------------------------------------------------
-- Roles, menus, modules and privileges
-- ---------------------------------------------------------------------------------------------
alter table rolemaster add column if not exists updatedby int;
alter table rolemaster add column if not exists updateddate timestamp;

create table if not exists menumaster (
    menuid    serial primary key,
    menuname  varchar(100) not null unique,
    sortorder int not null default 0,
    isactive  int not null default 1
);

create table if not exists modulemaster (
    moduleid   serial primary key,
    modulename varchar(150) not null unique,
    menuid     int references menumaster (menuid),
    modulepath varchar(200),
    sortorder  int not null default 0,
    isworkflow int not null default 0,
    isactive   int not null default 1
);

create table if not exists rolemodulemapping (
    roleid       int not null references rolemaster (roleid) on delete cascade,
    moduleid     int not null references modulemaster (moduleid),
    add_         int not null default 0,
    edit         int not null default 0,
    view_        int not null default 0,
    delete_      int not null default 0,
    checker      int not null default 0,
    import       int not null default 0,
    export       int not null default 0,
    sweepexecute int not null default 0,
    createdby    int,
    createddate  timestamp not null default localtimestamp,
    updatedby    int,
    updateddate  timestamp,
    primary key (roleid, moduleid)
);

-- action: 1 edit, 2 delete, 3 add (the codes the role audit report reads).
create table if not exists rolemasteraudit (
    auditid     serial primary key,
    roleid      int not null,
    rolename    varchar(100),
    fieldname   varchar(200),
    oldvalue    text,
    newvalue    text,
    action      int not null,
    modifiedby  int,
    createddate timestamp not null default localtimestamp
);
create index if not exists rolemasteraudit_roleid_idx on rolemasteraudit (roleid);

-- One row per stage of a module's workflow for a customer (isdelete 1: removed).
create table if not exists workflowconfig (
    workflowconfigid          serial primary key,
    workflowmoduleid          int not null references modulemaster (moduleid),
    customerid                int not null default 0,
    workflowroleid            int,
    workflowstagename         varchar(200) not null,
    workflowstagenumber       int not null,
    approvebuttonname         varchar(100),
    rejectbuttonname          varchar(100),
    stagenumberafterrejection int not null default 0,
    workflowparamaters        text,
    isdelete                  int not null default 0,
    createdby                 int,
    createddate               timestamp not null default localtimestamp,
    updatedby                 int,
    updateddate               timestamp
);
create unique index if not exists workflowconfig_stage_idx
    on workflowconfig (workflowmoduleid, customerid, workflowstagenumber) where isdelete = 0;

create table if not exists workflowconfigrole (
    workflowconfigid int not null references workflowconfig (workflowconfigid) on delete cascade,
    roleid           int not null references rolemaster (roleid) on delete cascade,
    primary key (workflowconfigid, roleid)
);

insert into menumaster (menuid, menuname, sortorder) values
    (1, 'Administration', 1), (2, 'Masters', 2), (3, 'Payments', 3),
    (4, 'Sweeps and Charges', 4), (5, 'Reports', 5)
on conflict do nothing;
select setval('menumaster_menuid_seq', greatest((select max(menuid) from menumaster), (select last_value from menumaster_menuid_seq), 1));

insert into modulemaster (moduleid, modulename, menuid, modulepath, sortorder, isworkflow) values
    (1,  'Role Master',                         1, 'role-master',                  1, 0),
    (2,  'User Master',                         1, 'user-master',                  2, 0),
    (3,  'Site Configuration',                  1, 'site-configuration',           3, 0),
    (4,  'Admin Configuration',                 1, 'admin-configuration',          4, 0),
    (5,  'BOD EOD Configuration',               1, 'bod-eod-configuration',        5, 0),
    (6,  'OTP Template Configuration',          1, 'otp-template-configuration',   6, 0),
    (7,  'Workflow Configuration',              1, 'workflow-configuration',       7, 0),
    (8,  'Customer Master',                     2, 'customer-master',              1, 0),
    (9,  'Branch Master',                       2, 'branch-master',                2, 0),
    (10, 'ULB Master',                          2, 'ulb-master',                   3, 0),
    (11, 'Ward Master',                         2, 'ward-master',                  4, 0),
    (12, 'Talathi Master',                      2, 'talathi-master',               5, 0),
    (13, 'Account Master',                      2, 'account-master',               6, 0),
    (14, 'Scheme Master',                       2, 'scheme-master',                7, 1),
    (15, 'Scheme Head',                         2, 'scheme-head',                  8, 0),
    (16, 'Payee Master',                        2, 'payee-master',                 9, 0),
    (17, 'Beneficiaries',                       2, 'beneficiaries',               10, 1),
    (18, 'Vendor',                              2, 'vendor',                      11, 1),
    (19, 'Budget Master',                       2, 'budget-master',               12, 0),
    (20, 'Limit Master',                        2, 'limit-master',                13, 0),
    (21, 'Business Rule Master',                2, 'biz-rule-master',             14, 0),
    (22, 'DSCEnroll',                           2, 'dsc-enroll',                  15, 1),
    (23, 'Payments',                            3, 'payments',                     1, 1),
    (24, 'Upload Payments',                     3, 'upload-payments',              2, 1),
    (25, 'AOE and IEC Payments',                3, 'aoe-iec-payments',             3, 1),
    (26, 'Upload AOE And IEC Payments',         3, 'upload-aoe-iec-payments',      4, 1),
    (27, 'Monitoring and Supervision Payments', 3, 'monitoring-supervision-payments', 5, 1),
    (28, 'Fund Disbursement',                   3, 'fund-disbursement',            6, 1),
    (29, 'Admin Expense Payments',              3, 'admin-expense-payments',       7, 1),
    (30, 'Work Order',                          3, 'work-order',                   8, 0),
    (31, 'Account Link Sweep',                  4, 'account-link-sweep',           1, 1),
    (32, 'Account Link ReverseSweep',           4, 'account-link-reverse-sweep',   2, 1),
    (33, 'Credit Charge Interest',              4, 'credit-charge-interest',       3, 1),
    (34, 'Debit Interest',                      4, 'debit-interest',               4, 0),
    (35, 'Sweep Charges',                       4, 'sweep-charges',                5, 0),
    (36, 'Payment Charges',                     4, 'payment-charges',              6, 0),
    (37, 'Scheme Rule Execution',               4, 'scheme-rule-execution',        7, 1),
    (38, 'Reports',                             5, 'reports',                      1, 0),
    (39, 'Dashboard',                           5, 'dashboard',                    2, 0)
on conflict do nothing;
select setval('modulemaster_moduleid_seq', greatest((select max(moduleid) from modulemaster), (select last_value from modulemaster_moduleid_seq), 1));

-- The seeded administrator's role holds every privilege on every module.
insert into rolemodulemapping (roleid, moduleid, add_, edit, view_, delete_, checker, import, export, sweepexecute, createdby)
select 1, m.moduleid, 1, 1, 1, 1, 1, 1, 1, 1, 1 from modulemaster m
on conflict do nothing;

-- Audit row of a role change (internal helper).
create or replace function lms_roleaudit(p_roleid int, p_rolename text, p_field text, p_old text, p_new text,
                                         p_action int, p_userid int) returns void
language sql as $$
    insert into rolemasteraudit (roleid, rolename, fieldname, oldvalue, newvalue, action, modifiedby)
    values (p_roleid, p_rolename, p_field, p_old, p_new, p_action, p_userid)
$$;

-- Inserts (v_roleid 0) or updates a role; the cursor's first column "currentId" is its id.
-- An empty or duplicate name (trimmed, any case) and an unknown id are refused.
create or replace function udpinsertupdaterole(v_roleid int, v_rolename text, v_isactive int, v_createdby int,
                                               v_currentroleid inout refcursor)
language plpgsql as $$
declare
    r rolemaster%rowtype;
    v_id int;
    v_name text := trim(v_rolename);
begin
    if v_name is null or v_name = '' then
        raise exception 'Role name is required';
    end if;
    if exists (select 1 from rolemaster where upper(trim(rolename)) = upper(v_name)
               and roleid <> coalesce(v_roleid, 0)) then
        raise exception 'Role name % already exists', v_name;
    end if;
    if coalesce(v_roleid, 0) = 0 then
        insert into rolemaster (rolename, isactive, createdby)
        values (v_name, coalesce(v_isactive, 0), v_createdby)
        returning roleid into v_id;
        perform lms_roleaudit(v_id, v_name, 'Role Name', null, v_name, 3, v_createdby);
        perform lms_roleaudit(v_id, v_name, 'Status', null, case when coalesce(v_isactive, 0) = 1 then 'Active' else 'Inactive' end, 3, v_createdby);
    else
        select * into r from rolemaster where roleid = v_roleid;
        if r.roleid is null then
            raise exception 'Role % does not exist', v_roleid;
        end if;
        update rolemaster set rolename = v_name, isactive = coalesce(v_isactive, 0),
                              updatedby = v_createdby, updateddate = localtimestamp
         where roleid = v_roleid;
        v_id := v_roleid;
        if r.rolename is distinct from v_name then
            perform lms_roleaudit(v_id, v_name, 'Role Name', r.rolename, v_name, 1, v_createdby);
        end if;
        if r.isactive is distinct from coalesce(v_isactive, 0) then
            perform lms_roleaudit(v_id, v_name, 'Status', case when r.isactive = 1 then 'Active' else 'Inactive' end,
                                  case when coalesce(v_isactive, 0) = 1 then 'Active' else 'Inactive' end, 1, v_createdby);
        end if;
    end if;
    open v_currentroleid for select v_id as "currentId";
end $$;

-- One module's privileges for a role (by module name); v_vflag is not needed.
create or replace function udpinsertupdaterolemodule(v_modulename text, v_add int, v_edit int, v_view int, v_delete int,
                                                     v_checker int, v_import int, v_export int, v_sweepexecute int,
                                                     v_roleid int, v_createdby int, v_vflag text) returns int
language plpgsql as $$
declare
    v_moduleid int;
    v_rolename text;
    v_old text;
    v_new text := 'Add:' || coalesce(v_add, 0) || ', Edit:' || coalesce(v_edit, 0) || ', View:' || coalesce(v_view, 0)
                  || ', Delete:' || coalesce(v_delete, 0) || ', Checker:' || coalesce(v_checker, 0)
                  || ', Import:' || coalesce(v_import, 0) || ', Export:' || coalesce(v_export, 0)
                  || ', SweepExecute:' || coalesce(v_sweepexecute, 0);
begin
    select moduleid into v_moduleid from modulemaster where upper(trim(modulename)) = upper(trim(v_modulename));
    if v_moduleid is null then
        raise exception 'Module % does not exist', v_modulename;
    end if;
    select rolename into v_rolename from rolemaster where roleid = v_roleid;
    if v_rolename is null then
        raise exception 'Role % does not exist', v_roleid;
    end if;
    select 'Add:' || add_ || ', Edit:' || edit || ', View:' || view_ || ', Delete:' || delete_ || ', Checker:' || checker
           || ', Import:' || import || ', Export:' || export || ', SweepExecute:' || sweepexecute
      into v_old from rolemodulemapping where roleid = v_roleid and moduleid = v_moduleid;
    insert into rolemodulemapping (roleid, moduleid, add_, edit, view_, delete_, checker, import, export, sweepexecute, createdby)
    values (v_roleid, v_moduleid, coalesce(v_add, 0), coalesce(v_edit, 0), coalesce(v_view, 0), coalesce(v_delete, 0),
            coalesce(v_checker, 0), coalesce(v_import, 0), coalesce(v_export, 0), coalesce(v_sweepexecute, 0), v_createdby)
    on conflict (roleid, moduleid) do update
       set add_ = excluded.add_, edit = excluded.edit, view_ = excluded.view_, delete_ = excluded.delete_,
           checker = excluded.checker, import = excluded.import, export = excluded.export,
           sweepexecute = excluded.sweepexecute, updatedby = v_createdby, updateddate = localtimestamp;
    if v_old is distinct from v_new then
        perform lms_roleaudit(v_roleid, v_rolename, 'Module ' || v_modulename, v_old, v_new,
                              case when v_old is null then 3 else 1 end, v_createdby);
    end if;
    return 1;
end $$;

-- v_roleid 0: every role; else that role.
create or replace function udpgetroles(v_roleid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select r.roleid as "roleId", r.rolename as "roleName", r.isactive as "isActive"
        from rolemaster r
        where coalesce(v_roleid, 0) = 0 or r.roleid = v_roleid
        order by r.rolename;
end $$;

-- The role list page. Filters: role name (part, any case), status ('1'/'Active' or '0'/'Inactive'),
-- creator (the creator's first name as clsEncr.Encrypt gives it), creation day. v_sortorder 'asc'
-- lists the oldest first, else the newest. Pages count from 1; no page size: every row.
-- v_cursor1 gives the number of rows the filters match. v_loginuserid is not needed to answer.
-- lms_rolelist: the roles the filters match (internal helper).
create or replace function lms_rolelist(v_rolename text, v_status text, v_createdby text, v_createddate timestamp)
returns table (roleid int, rolename text, isactive int, firstname text, sortdate timestamp, userrolecount int)
language sql stable as $$
    select r.roleid, r.rolename::text, r.isactive, u.firstname, r.createddate,
           (select count(*) from userrolemapping m where m.roleid = r.roleid)::int
    from rolemaster r left join usermaster u on u.userid = r.createdby
    where (v_rolename is null or r.rolename ilike '%' || v_rolename || '%')
      and (v_status is null or r.isactive = case when lower(trim(v_status)) in ('1', 'active') then 1
                                                 when lower(trim(v_status)) in ('0', 'inactive') then 0 end)
      and (v_createdby is null or u.firstname = v_createdby)
      and (v_createddate is null or r.createddate::date = v_createddate::date)
$$;

create or replace function udpgetroleswithstatus(v_loginuserid int, v_pageno int, v_pagesize int, v_rolename text,
                                                 v_status text, v_createdby text, v_createddate timestamp,
                                                 v_sortorder text, v_cursor inout refcursor, v_cursor1 inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select l.roleid as "roleId", l.rolename as "roleName",
               case when l.isactive = 1 then 'Active' else 'Inactive' end as "vActive",
               l.firstname as "FirstName", l.sortdate as "sortdate", l.userrolecount as "UserRoleCount"
        from lms_rolelist(v_rolename, v_status, v_createdby, v_createddate) l
        order by case when lower(v_sortorder) = 'asc' then l.sortdate end asc,
                 case when lower(coalesce(v_sortorder, '')) <> 'asc' then l.sortdate end desc, l.roleid
        offset case when v_pagesize > 0 then (greatest(coalesce(v_pageno, 1), 1) - 1) * v_pagesize else 0 end
        limit case when v_pagesize > 0 then v_pagesize end;
    open v_cursor1 for
        select count(*)::int as "count" from lms_rolelist(v_rolename, v_status, v_createdby, v_createddate);
end $$;

-- Every active module with the role's privileges (0 where the role has none).
create or replace function udpgetrolesmodule(v_roleid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select m.moduleid as "moduleID", m.modulename as "moduleName",
               coalesce(p.add_, 0) as "add_", coalesce(p.edit, 0) as "edit", coalesce(p.view_, 0) as "view_",
               coalesce(p.delete_, 0) as "Delete_", coalesce(p.checker, 0) as "checker",
               coalesce(p.import, 0) as "Import", coalesce(p.export, 0) as "Export",
               coalesce(p.sweepexecute, 0) as "SweepExecute"
        from modulemaster m
        left join rolemodulemapping p on p.moduleid = m.moduleid and p.roleid = v_roleid
        where m.isactive = 1
        order by m.menuid, m.sortorder, m.moduleid;
end $$;

-- A user's privileges on one page (module name or path, any case), over all the user's active
-- roles. No row when the user or the page is unknown.
create or replace function udpgetroleaccess(v_userid int, v_pagename text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select coalesce(max(p.add_), 0) as "add_", coalesce(max(p.edit), 0) as "edit",
               coalesce(max(p.delete_), 0) as "Delete_", coalesce(max(p.checker), 0) as "checker",
               coalesce(max(p.view_), 0) as "view_", coalesce(max(p.import), 0) as "Import",
               coalesce(max(p.export), 0) as "EXPORT", coalesce(max(p.sweepexecute), 0) as "SweepExecute",
               u.usertype as "UserType"
        from usermaster u
        join modulemaster m on upper(trim(m.modulename)) = upper(trim(v_pagename))
                            or upper(trim(m.modulepath)) = upper(trim(v_pagename))
        left join userrolemapping ur on ur.userid = u.userid
        left join rolemaster r on r.roleid = ur.roleid and r.isactive = 1
        left join rolemodulemapping p on p.roleid = r.roleid and p.moduleid = m.moduleid
        where u.userid = v_userid and u.isdelete = 0
        group by u.userid, u.usertype, m.moduleid;
end $$;

-- 1 when the role is given to a user or named in a workflow stage, else 0.
create or replace function udpisroleinused(v_roleid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select case when exists (select 1 from userrolemapping where roleid = v_roleid)
                      or exists (select 1 from workflowconfigrole wr join workflowconfig w on w.workflowconfigid = wr.workflowconfigid
                                 where wr.roleid = v_roleid and w.isdelete = 0)
                    then 1 else 0 end as "IsRoleInUsed";
end $$;

-- 1 when another role (not v_roleid) has the name; v_rolename comes trimmed and upper-cased.
create or replace function udpisrolenameduplicate(v_rolename text, v_roleid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select case when exists (select 1 from rolemaster where upper(trim(rolename)) = upper(trim(v_rolename))
                                 and roleid <> coalesce(v_roleid, 0))
                    then 1 else 0 end as "IsDuplicate";
end $$;

-- Deletes a role with its privileges; a role in use or an unknown role is refused.
create or replace function udpdeleterolebyid(v_roleid int, v_userid int) returns int
language plpgsql as $$
declare
    v_name text;
    v_used int;
    c refcursor;
begin
    select rolename into v_name from rolemaster where roleid = v_roleid;
    if v_name is null then
        raise exception 'Role % does not exist', v_roleid;
    end if;
    c := udpisroleinused(v_roleid, null);
    fetch c into v_used;
    close c;
    if v_used = 1 then
        raise exception 'Role % is in use and cannot be deleted', v_name;
    end if;
    delete from rolemodulemapping where roleid = v_roleid;
    delete from rolemaster where roleid = v_roleid;
    perform lms_roleaudit(v_roleid, v_name, 'Role Name', v_name, null, 2, v_userid);
    return 1;
end $$;

-- Creator (cursor 1) and last updater (cursor 2, none before the first update) of a role; the
-- names are the stored (encrypted) ones, which the code decrypts.
create or replace function getcreatednupateddateofrolemaster(v_roleid int, v_cursor1 inout refcursor, v_cursor2 inout refcursor)
language plpgsql as $$
begin
    open v_cursor1 for
        select u.firstname as "FirstName", u.lastname as "LastName",
               to_char(r.createddate, 'DD-MM-YYYY HH12:MI AM') as "createDate"
        from rolemaster r join usermaster u on u.userid = r.createdby
        where r.roleid = v_roleid;
    open v_cursor2 for
        select u.firstname as "FirstName", u.lastname as "LastName",
               to_char(r.updateddate, 'DD-MM-YYYY HH12:MI AM') as "updatedDate"
        from rolemaster r join usermaster u on u.userid = r.updatedby
        where r.roleid = v_roleid and r.updateddate is not null;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Site configuration (one site-wide row)
-- ---------------------------------------------------------------------------------------------
create table if not exists siteconfiguration (
    siteconfid                 serial primary key,
    sweepmethod                varchar(50),
    sweeptransactiontocustomer varchar(50),
    isfinancialyear            varchar(10),
    datefrom                   date,
    dateto                     date,
    cbsintegration             varchar(50),
    bodsweepexecutiontype      int not null default 0,
    bodtime                    varchar(10),
    eodsweepexecutiontype      int not null default 0,
    eodtime                    varchar(10),
    createdby                  int,
    createddate                timestamp not null default localtimestamp,
    updatedby                  int,
    updateddate                timestamp
);

-- A date as the page sends it: yyyy-MM-dd, or MM-dd-yyyy as GetSiteConfiguration gives it out.
create or replace function lms_configdate(p_value text) returns date
language plpgsql immutable as $$
begin
    if p_value is null or trim(p_value) = '' then
        return null;
    elsif trim(p_value) ~ '^\d{4}-\d{1,2}-\d{1,2}' then
        return to_date(substr(trim(p_value), 1, 10), 'YYYY-MM-DD');
    elsif trim(p_value) ~ '^\d{1,2}[-/]\d{1,2}[-/]\d{4}' then
        return to_date(replace(substr(trim(p_value), 1, 10), '/', '-'), 'MM-DD-YYYY');
    end if;
    raise exception 'Invalid date %', p_value;
end $$;

-- A time of day HH:MM (or HH:MM:SS); null stays null.
create or replace function lms_configtime(p_value text, p_label text) returns text
language plpgsql immutable as $$
begin
    if p_value is null or trim(p_value) = '' then
        return null;
    end if;
    if trim(p_value) !~ '^([01]?\d|2[0-3]):[0-5]\d(:[0-5]\d)?$' then
        raise exception 'Invalid % time %', p_label, p_value;
    end if;
    return trim(p_value);
end $$;

-- Adds (v_siteconfid 0) or updates the site configuration. There is one: an add when a row
-- already exists updates that row. The cursor's "currentId" is its id.
create or replace function addeditsiteconfiguration(v_siteconfid int, v_sweepmethod text, v_sweeptransactiontocustomer text,
                                                    v_isfinancialyear text, v_datefrom text, v_dateto text,
                                                    v_cbsintegration text, v_createdby int, v_updtedby int,
                                                    v_bodexecutiontype int, v_bodtime text, v_eodexecutiontype int,
                                                    v_eodtime text, v_message inout refcursor)
language plpgsql as $$
declare
    v_id int := nullif(v_siteconfid, 0);
    v_from date := lms_configdate(v_datefrom);
    v_to date := lms_configdate(v_dateto);
begin
    if v_from is not null and v_to is not null and v_from > v_to then
        raise exception 'Date From must not be after Date To';
    end if;
    if v_id is null then
        select min(siteconfid) into v_id from siteconfiguration;
    elsif not exists (select 1 from siteconfiguration where siteconfid = v_id) then
        raise exception 'Site configuration % does not exist', v_id;
    end if;
    if v_id is null then
        insert into siteconfiguration (sweepmethod, sweeptransactiontocustomer, isfinancialyear, datefrom, dateto,
                                       cbsintegration, bodsweepexecutiontype, bodtime, eodsweepexecutiontype, eodtime, createdby)
        values (v_sweepmethod, v_sweeptransactiontocustomer, v_isfinancialyear, v_from, v_to, v_cbsintegration,
                coalesce(v_bodexecutiontype, 0), lms_configtime(v_bodtime, 'BOD'), coalesce(v_eodexecutiontype, 0),
                lms_configtime(v_eodtime, 'EOD'), v_createdby)
        returning siteconfid into v_id;
    else
        update siteconfiguration
           set sweepmethod = v_sweepmethod, sweeptransactiontocustomer = v_sweeptransactiontocustomer,
               isfinancialyear = v_isfinancialyear, datefrom = v_from, dateto = v_to, cbsintegration = v_cbsintegration,
               bodsweepexecutiontype = coalesce(v_bodexecutiontype, 0), bodtime = lms_configtime(v_bodtime, 'BOD'),
               eodsweepexecutiontype = coalesce(v_eodexecutiontype, 0), eodtime = lms_configtime(v_eodtime, 'EOD'),
               updatedby = coalesce(nullif(v_updtedby, 0), nullif(v_createdby, 0)), updateddate = localtimestamp
         where siteconfid = v_id;
    end if;
    open v_message for select v_id as "currentId";
end $$;

-- The site configuration (none before the first save). v_userid is not needed to answer.
create or replace function getsiteconfiguration(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select s.siteconfid as "SiteconfId", s.sweepmethod as "sweepMethod",
               s.sweeptransactiontocustomer as "sweepTransactionToCustomer", s.isfinancialyear as "IsFinancialyear",
               s.datefrom as "DateFrom", s.dateto as "DateTo", s.cbsintegration as "CBSIntegration",
               s.createdby as "CreatedBy", s.createddate as "CREATEDDATE", s.updatedby as "UPDATEDBY",
               s.updateddate as "UpdatedDate", s.bodsweepexecutiontype as "BODSweepExecutionType",
               s.bodtime as "bodtime", s.eodsweepexecutiontype as "EODsweepexecutiontype", s.eodtime as "eodtime"
        from siteconfiguration s
        order by s.siteconfid limit 1;
end $$;

-- Creator (cursor 1) and last updater (cursor 2) of the site configuration; stored (encrypted) names.
create or replace function getcreatednupatedsiteconfiguratoin(v_siteconfid int, v_cursor1 inout refcursor, v_cursor2 inout refcursor)
language plpgsql as $$
begin
    open v_cursor1 for
        select u.firstname as "FirstName", u.lastname as "LastName",
               to_char(s.createddate, 'DD-MM-YYYY HH12:MI AM') as "CreatedDate"
        from siteconfiguration s join usermaster u on u.userid = s.createdby
        where s.siteconfid = v_siteconfid;
    open v_cursor2 for
        select u.firstname as "FirstName", u.lastname as "LastName",
               to_char(s.updateddate, 'DD-MM-YYYY HH12:MI AM') as "UpdatedDate"
        from siteconfiguration s join usermaster u on u.userid = s.updatedby
        where s.siteconfid = v_siteconfid and s.updateddate is not null;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Admin configuration and BOD/EOD configuration: the live row and the edits a checker reviews.
-- A maker saves an edit (pending, review status 1 or 4); the checker's update with an approved
-- status (2, 5) applies the edit's values to the live row (its creator the maker of the first
-- edit, its updater the checker), a rejected one (3, 6, 9) only closes the edit. Another status keeps the edit pending with the values sent.
-- ---------------------------------------------------------------------------------------------
create table if not exists admin_config_master (
    adminid               serial primary key,
    adminexpense          numeric(18, 4) not null default 0,
    ulbaandoe             numeric(18, 4) not null default 0,
    ulbiec                numeric(18, 4) not null default 0,
    aoe                   numeric(18, 4) not null default 0,
    ice                   numeric(18, 4) not null default 0,
    area                  numeric(18, 4) not null default 0,
    auditvalue            numeric(18, 4) not null default 0,
    tax                   numeric(18, 4) not null default 0,
    populationpercentage  numeric(18, 4) not null default 0,
    bod                   varchar(10),
    eod                   varchar(10),
    authfingerprintamount numeric(18, 2),
    shgreserve            numeric(18, 4),
    coolingperiod         int,
    neftsuccessdays       int,
    status                int not null default 1,
    reviewstatus          int not null default 2,
    createdby             int,
    createddate           timestamp not null default localtimestamp,
    updatedby             int,
    updateddate           timestamp
);

create table if not exists adminconfigeditmaster (
    admineditid           serial primary key,
    adminid               int not null default 0,
    adminexpense          numeric(18, 4) not null default 0,
    ulbaandoe             numeric(18, 4) not null default 0,
    ulbiec                numeric(18, 4) not null default 0,
    aoe                   numeric(18, 4) not null default 0,
    ice                   numeric(18, 4) not null default 0,
    area                  numeric(18, 4) not null default 0,
    auditvalue            numeric(18, 4) not null default 0,
    tax                   numeric(18, 4) not null default 0,
    populationpercentage  numeric(18, 4) not null default 0,
    bod                   varchar(10),
    eod                   varchar(10),
    authfingerprintamount numeric(18, 2),
    shgreserve            numeric(18, 4),
    coolingperiod         int,
    neftsuccessdays       int,
    status                int not null default 1,
    reviewstatus          int not null default 4,
    createdby             int,
    createddate           timestamp not null default localtimestamp,
    updatedby             int,
    updateddate           timestamp
);

create or replace function lms_int(p_value text) returns int
language sql immutable as $$
    select case when trim(coalesce(p_value, '')) ~ '^-?\d+$' then trim(p_value)::int end
$$;

-- Columns of the admin configuration as the code reads them; firstname / UpdatedName the stored
-- (encrypted) first names of creator and updater.
create or replace function getadminconfigmaster(v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select a.adminid as "AdminId", a.adminexpense as "AdminExpense", a.ulbiec as "ulbiec",
               a.ulbaandoe as "ulbaandoe", a.status as "status", a.reviewstatus as "ReviewStatus",
               c.firstname as "firstname", a.createddate as "CreatedDate", u.firstname as "UpdatedName",
               a.updateddate as "UpdatedDate", coalesce(a.createdby, 0) as "CreatedBy",
               coalesce(a.updatedby, 0) as "UpdatedBy", a.aoe as "AOE", a.area as "Area", a.ice as "ICE",
               a.auditvalue as "AuditValue", a.tax as "Tax", a.populationpercentage as "PopulationPercentage",
               coalesce(a.bod, '00:00') as "BOD", coalesce(a.eod, '00:00') as "EOD",
               a.authfingerprintamount as "AuthFingerPrintAmount", a.shgreserve as "SHGRESERVE",
               a.coolingperiod as "CoolingPeriod", a.neftsuccessdays as "NEFTSuccessDays"
        from admin_config_master a
        left join usermaster c on c.userid = a.createdby
        left join usermaster u on u.userid = a.updatedby
        order by a.adminid limit 1;
end $$;

-- The latest edit, whatever its review status.
create or replace function getadminconfigeditmaster(v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select e.admineditid as "AdminEditId", e.adminid as "AdminId", e.adminexpense as "AdminExpense",
               e.ulbiec as "ulbiec", e.ulbaandoe as "ulbaandoe", e.aoe as "AOE", e.area as "Area", e.ice as "ICE",
               e.auditvalue as "AuditValue", e.tax as "Tax", e.populationpercentage as "PopulationPercentage",
               e.status as "status", e.reviewstatus as "ReviewStatus", c.firstname as "firstname",
               e.createddate as "CreatedDate", coalesce(e.createdby, 0) as "CreatedBy",
               coalesce(e.updatedby, 0) as "UpdatedBy", u.firstname as "UpdatedName", e.updateddate as "UpdatedDate",
               coalesce(e.bod, '00:00') as "BOD", coalesce(e.eod, '00:00') as "EOD",
               e.authfingerprintamount as "AuthFingerPrintAmount", e.shgreserve as "SHGRESERVE",
               e.coolingperiod as "CoolingPeriod", e.neftsuccessdays as "NEFTSuccessDays"
        from adminconfigeditmaster e
        left join usermaster c on c.userid = e.createdby
        left join usermaster u on u.userid = e.updatedby
        order by e.admineditid desc limit 1;
end $$;

-- The maker's edit: updates the pending edit (p_admineditid, or the one pending) or adds one.
create or replace function saveadminconfigeditmaster(p_admineditid int, p_adminid int, p_adminexpense numeric,
        p_ulbaoe numeric, p_ulbaec numeric, p_status int, p_reviewstatus int, p_createdby text, p_updtedby text,
        p_aoe numeric, p_ice numeric, p_area numeric, p_auditvalue numeric, p_tax numeric,
        p_populationpercentage numeric, p_bod text, p_eod text, p_authfingerprintamount numeric,
        p_shgreserve numeric, p_coolingperiod int, p_neftsuccessdays int, p_cursor inout refcursor)
language plpgsql as $$
declare
    v_id int;
    v_user int := coalesce(nullif(lms_int(p_updtedby), 0), lms_int(p_createdby));
begin
    select admineditid into v_id from adminconfigeditmaster
    where reviewstatus in (1, 4) and (coalesce(p_admineditid, 0) = 0 or admineditid = p_admineditid)
    order by admineditid desc limit 1;
    if v_id is null then
        insert into adminconfigeditmaster (adminid, adminexpense, ulbaandoe, ulbiec, aoe, ice, area, auditvalue, tax,
                                           populationpercentage, bod, eod, authfingerprintamount, shgreserve,
                                           coolingperiod, neftsuccessdays, status, reviewstatus, createdby)
        values (coalesce(p_adminid, 0), coalesce(p_adminexpense, 0), coalesce(p_ulbaoe, 0), coalesce(p_ulbaec, 0),
                coalesce(p_aoe, 0), coalesce(p_ice, 0), coalesce(p_area, 0), coalesce(p_auditvalue, 0), coalesce(p_tax, 0),
                coalesce(p_populationpercentage, 0), lms_configtime(p_bod, 'BOD'), lms_configtime(p_eod, 'EOD'),
                p_authfingerprintamount, p_shgreserve, p_coolingperiod, p_neftsuccessdays, coalesce(p_status, 1),
                case when coalesce(p_reviewstatus, 0) in (1, 4) then p_reviewstatus
                     when exists (select 1 from admin_config_master) then 4 else 1 end,
                v_user)
        returning admineditid into v_id;
    else
        update adminconfigeditmaster
           set adminid = coalesce(p_adminid, 0), adminexpense = coalesce(p_adminexpense, 0), ulbaandoe = coalesce(p_ulbaoe, 0),
               ulbiec = coalesce(p_ulbaec, 0), aoe = coalesce(p_aoe, 0), ice = coalesce(p_ice, 0), area = coalesce(p_area, 0),
               auditvalue = coalesce(p_auditvalue, 0), tax = coalesce(p_tax, 0),
               populationpercentage = coalesce(p_populationpercentage, 0), bod = lms_configtime(p_bod, 'BOD'),
               eod = lms_configtime(p_eod, 'EOD'), authfingerprintamount = p_authfingerprintamount,
               shgreserve = p_shgreserve, coolingperiod = p_coolingperiod, neftsuccessdays = p_neftsuccessdays,
               status = coalesce(p_status, 1), updatedby = v_user, updateddate = localtimestamp
         where admineditid = v_id;
    end if;
    open p_cursor for select v_id as "currentId";
end $$;

-- The checker's decision on an edit (see the note above); an unknown or closed edit is refused.
create or replace function updateadminconfigeditmaster(p_admineditid int, p_adminid int, p_adminexpense numeric,
        p_ulbaoe numeric, p_ulbaec numeric, p_status int, p_reviewstatus int, p_loggedinuser int, p_createdby text,
        p_updtedby text, p_aoe numeric, p_ice numeric, p_area numeric, p_auditvalue numeric, p_tax numeric,
        p_populationpercentage numeric, p_bod text, p_eod text, p_authfingerprintamount numeric,
        p_shgreserve numeric, p_coolingperiod int, p_neftsuccessdays int, p_cursor inout refcursor)
language plpgsql as $$
declare
    e adminconfigeditmaster%rowtype;
    v_live int;
begin
    select * into e from adminconfigeditmaster where admineditid = p_admineditid;
    if e.admineditid is null or e.reviewstatus not in (1, 4) then
        raise exception 'No pending admin configuration edit %', p_admineditid;
    end if;
    if p_reviewstatus in (2, 5) then
        select adminid into v_live from admin_config_master order by adminid limit 1;
        if v_live is null then
            insert into admin_config_master (createdby) values (coalesce(e.createdby, p_loggedinuser)) returning adminid into v_live;
        end if;
        update admin_config_master
           set updatedby = p_loggedinuser, updateddate = localtimestamp, adminexpense = e.adminexpense, ulbaandoe = e.ulbaandoe, ulbiec = e.ulbiec, aoe = e.aoe, ice = e.ice,
               area = e.area, auditvalue = e.auditvalue, tax = e.tax, populationpercentage = e.populationpercentage,
               bod = e.bod, eod = e.eod, authfingerprintamount = e.authfingerprintamount, shgreserve = e.shgreserve,
               coolingperiod = e.coolingperiod, neftsuccessdays = e.neftsuccessdays, status = e.status,
               reviewstatus = p_reviewstatus
         where adminid = v_live;
        update adminconfigeditmaster set adminid = v_live, reviewstatus = p_reviewstatus,
                                         updatedby = p_loggedinuser, updateddate = localtimestamp
         where admineditid = e.admineditid;
    elsif p_reviewstatus in (3, 6, 9) then
        update adminconfigeditmaster set reviewstatus = p_reviewstatus, updatedby = p_loggedinuser, updateddate = localtimestamp
         where admineditid = e.admineditid;
    else
        perform saveadminconfigeditmaster(p_admineditid, p_adminid, p_adminexpense, p_ulbaoe, p_ulbaec, p_status,
                                          p_reviewstatus, p_createdby, p_updtedby, p_aoe, p_ice, p_area, p_auditvalue,
                                          p_tax, p_populationpercentage, p_bod, p_eod, p_authfingerprintamount,
                                          p_shgreserve, p_coolingperiod, p_neftsuccessdays, null);
    end if;
    open p_cursor for select e.admineditid as "currentId";
end $$;

create table if not exists bodeodconfigmaster (
    bodeodid     serial primary key,
    bod          varchar(10) not null,
    eod          varchar(10) not null,
    status       int not null default 1,
    reviewstatus int not null default 2,
    createdby    int,
    createddate  timestamp not null default localtimestamp,
    updatedby    int,
    updateddate  timestamp
);

create table if not exists bodeodconfigmasteredited (
    editbodeodid serial primary key,
    bodeodid     int not null default 0,
    bod          varchar(10) not null,
    eod          varchar(10) not null,
    status       int not null default 1,
    reviewstatus int not null default 4,
    createdby    int,
    createddate  timestamp not null default localtimestamp,
    updatedby    int,
    updateddate  timestamp
);

create or replace function getbodneodconfigmaster(v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select b.bodeodid as "BODEODID", b.bod as "BOD", b.eod as "EOD", b.status as "status",
               b.reviewstatus as "ReviewStatus", c.firstname as "firstname", b.createddate as "CreatedDate",
               u.firstname as "UpdatedName", b.updateddate as "UpdatedDate", b.createdby as "CreatedBy",
               b.updatedby as "UpdatedBy"
        from bodeodconfigmaster b
        left join usermaster c on c.userid = b.createdby
        left join usermaster u on u.userid = b.updatedby
        order by b.bodeodid limit 1;
end $$;

create or replace function getbodneodconfigeditmaster(v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select e.editbodeodid as "EDITBODEODID", e.bodeodid as "BODEODID", e.status as "status",
               e.reviewstatus as "ReviewStatus", c.firstname as "firstname", e.createddate as "CreatedDate",
               e.createdby as "CreatedBy", e.updatedby as "UpdatedBy", u.firstname as "UpdatedName",
               e.updateddate as "UpdatedDate", e.bod as "BOD", e.eod as "EOD"
        from bodeodconfigmasteredited e
        left join usermaster c on c.userid = e.createdby
        left join usermaster u on u.userid = e.updatedby
        order by e.editbodeodid desc limit 1;
end $$;

-- The maker's edit of BOD/EOD: both times are required, BOD before EOD.
create or replace function savebodneodconfigeditmaster(p_bodeodeditid int, p_bodeodid int, p_status int, p_reviewstatus int,
                                                       p_createdby text, p_updtedby text, p_bod text, p_eod text,
                                                       p_cursor inout refcursor)
language plpgsql as $$
declare
    v_id int;
    v_bod text := lms_configtime(p_bod, 'BOD');
    v_eod text := lms_configtime(p_eod, 'EOD');
    v_user int := coalesce(nullif(lms_int(p_updtedby), 0), lms_int(p_createdby));
begin
    if v_bod is null or v_eod is null then
        raise exception 'BOD and EOD times are required';
    end if;
    if v_bod::time >= v_eod::time then
        raise exception 'BOD time % must be before EOD time %', v_bod, v_eod;
    end if;
    select editbodeodid into v_id from bodeodconfigmasteredited
    where reviewstatus in (1, 4) and (coalesce(p_bodeodeditid, 0) = 0 or editbodeodid = p_bodeodeditid)
    order by editbodeodid desc limit 1;
    if v_id is null then
        insert into bodeodconfigmasteredited (bodeodid, bod, eod, status, reviewstatus, createdby)
        values (coalesce(p_bodeodid, 0), v_bod, v_eod, coalesce(p_status, 1),
                case when coalesce(p_reviewstatus, 0) in (1, 4) then p_reviewstatus
                     when exists (select 1 from bodeodconfigmaster) then 4 else 1 end, v_user)
        returning editbodeodid into v_id;
    else
        update bodeodconfigmasteredited
           set bodeodid = coalesce(p_bodeodid, 0), bod = v_bod, eod = v_eod, status = coalesce(p_status, 1),
               updatedby = v_user, updateddate = localtimestamp
         where editbodeodid = v_id;
    end if;
    open p_cursor for select v_id as "currentId";
end $$;

create or replace function updatebodneodconfigeditmaster(p_bodeodeditid int, p_bodeodid int, p_status int, p_reviewstatus int,
                                                         p_loggedinuser int, p_createdby text, p_updtedby text,
                                                         p_bod text, p_eod text, p_cursor inout refcursor)
language plpgsql as $$
declare
    e bodeodconfigmasteredited%rowtype;
    v_live int;
begin
    select * into e from bodeodconfigmasteredited where editbodeodid = p_bodeodeditid;
    if e.editbodeodid is null or e.reviewstatus not in (1, 4) then
        raise exception 'No pending BOD/EOD configuration edit %', p_bodeodeditid;
    end if;
    if p_reviewstatus in (2, 5) then
        select bodeodid into v_live from bodeodconfigmaster order by bodeodid limit 1;
        if v_live is null then
            insert into bodeodconfigmaster (bod, eod, createdby)
            values (e.bod, e.eod, coalesce(e.createdby, p_loggedinuser)) returning bodeodid into v_live;
        end if;
        update bodeodconfigmaster set bod = e.bod, eod = e.eod, status = e.status, reviewstatus = p_reviewstatus,
                                      updatedby = p_loggedinuser, updateddate = localtimestamp
         where bodeodid = v_live;
        update bodeodconfigmasteredited set bodeodid = v_live, reviewstatus = p_reviewstatus,
                                            updatedby = p_loggedinuser, updateddate = localtimestamp
         where editbodeodid = e.editbodeodid;
    elsif p_reviewstatus in (3, 6, 9) then
        update bodeodconfigmasteredited set reviewstatus = p_reviewstatus, updatedby = p_loggedinuser, updateddate = localtimestamp
         where editbodeodid = e.editbodeodid;
    else
        perform savebodneodconfigeditmaster(p_bodeodeditid, p_bodeodid, p_status, p_reviewstatus, p_createdby, p_updtedby,
                                            p_bod, p_eod, null);
    end if;
    open p_cursor for select e.editbodeodid as "currentId";
end $$;

-- ---------------------------------------------------------------------------------------------
-- E-mail / SMS templates
-- ---------------------------------------------------------------------------------------------
create table if not exists otptemplateconfig (
    id           serial primary key,
    templatecode varchar(100) not null unique,
    smsmessage   text not null,
    createdby    int,
    createddate  timestamp not null default localtimestamp,
    updatedby    int,
    updateddate  timestamp
);

-- Adds (v_id 0) or updates a template; code and message are required, the code unique (any case).
create or replace function udpinsertupdateotptemplateconfig(v_id int, v_smsmessage text, v_templatecode text,
                                                            v_createdby int, v_updatedby int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_newid int := nullif(v_id, 0);
begin
    if trim(coalesce(v_templatecode, '')) = '' or trim(coalesce(v_smsmessage, '')) = '' then
        raise exception 'Template code and message are required';
    end if;
    if exists (select 1 from otptemplateconfig where upper(templatecode) = upper(trim(v_templatecode))
               and id <> coalesce(v_newid, 0)) then
        raise exception 'Template code % already exists', v_templatecode;
    end if;
    if v_newid is null then
        insert into otptemplateconfig (templatecode, smsmessage, createdby)
        values (trim(v_templatecode), v_smsmessage, v_createdby) returning id into v_newid;
    else
        update otptemplateconfig set templatecode = trim(v_templatecode), smsmessage = v_smsmessage,
                                     updatedby = coalesce(v_updatedby, v_createdby), updateddate = localtimestamp
         where id = v_newid;
        if not found then
            raise exception 'Template % does not exist', v_newid;
        end if;
    end if;
    open v_cursor for select v_newid as "currentId";
end $$;

-- v_id 0: every template; else that one.
create or replace function udpgetotptemplates(v_id int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select t.id as "id", t.smsmessage as "smsMessage", t.templatecode as "templateCode"
        from otptemplateconfig t
        where coalesce(v_id, 0) = 0 or t.id = v_id
        order by t.templatecode;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Workflow configuration: the stages of a module's workflow for a customer (customermaster of
-- 30_customers.sql), with the roles that act at each stage.
-- ---------------------------------------------------------------------------------------------
-- The modules a workflow can be configured for.
create or replace function menumodulelistforworkflow(v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select m.moduleid as "MODULEID", m.modulename as "MODULENAME" from modulemaster m
        where m.isworkflow = 1 and m.isactive = 1 order by m.menuid, m.sortorder, m.moduleid;
end $$;

-- The roles a customer's workflow stages can name: every active role (roles are not per customer).
create or replace function rolesforworkflow(v_customerid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select r.roleid as "roleId", r.rolename as "roleName" from rolemaster r
        where r.isactive = 1 order by r.rolename;
end $$;

-- The customers a workflow can be configured for: those not deleted and not refused (a new one
-- waiting for its checker included, so that its workflow can be ready).
-- v_userid is not needed to answer. The cursor comes first, as the code adds it.
create or replace function getcustomerlistforworkflow(v_cursor inout refcursor, v_userid int)
language plpgsql as $$
begin
    open v_cursor for
        select c.custpkid as "CUSTPKID", c.customername as "CUSTOMERNAME" from customermaster c
        where c.isdelete = 0 and c.reviewstatus not in (3, 8)
        order by c.customername;
end $$;

-- The text of the element p_name in the element p_node, unescaped; null when it is missing.
create or replace function lms_xmltext(p_node xml, p_name text) returns text
language sql immutable as $$
    select replace(replace(replace(replace(replace((xpath('/*/' || p_name || '/text()', p_node))[1]::text,
           '&lt;', '<'), '&gt;', '>'), '&quot;', '"'), '&apos;', ''''), '&amp;', '&')
$$;

-- Saves the stages in p_xmldata (<rows><WORKFLOWCONFIG>...</WORKFLOWCONFIG></rows>): a stage is
-- kept per module, customer and stage number, so a stage sent again is updated. The roles come
-- as "[roleName:A,B]" and must all exist. Answers one text: the success message or the first
-- error found, in which case nothing is saved.
create or replace function sendworkflowconfig(p_userid int, p_xmldata text, v_cursor inout refcursor)
language plpgsql as $$
declare
    x xml;
    s record;
    v_id int;
    v_role text;
    v_error text;
    v_count int := 0;
begin
    if p_xmldata is null then
        v_error := 'No workflow stages were sent';
    else
        x := xmlparse(document p_xmldata);
    end if;
    create temp table if not exists lms_wfstages (modid int, custid int, roleid int, stagename text, stageno int,
        approvename text, rejectname text, afterreject int, params text, rolenames text[]) on commit drop;
    delete from lms_wfstages;
    if v_error is null then
        insert into lms_wfstages
        select lms_int(lms_xmltext(e, 'workFlowModuleId')), coalesce(lms_int(lms_xmltext(e, 'customerId')), 0),
               lms_int(lms_xmltext(e, 'workFlowRoleId')), trim(lms_xmltext(e, 'workFlowStageName')),
               lms_int(lms_xmltext(e, 'workFlowStageNumber')), trim(lms_xmltext(e, 'approveButtonName')),
               trim(lms_xmltext(e, 'rejectButtonName')), coalesce(lms_int(lms_xmltext(e, 'stageNumberAfterRejection')), 0),
               coalesce(lms_xmltext(e, 'workflowParamaters'), '[roleName:]'), null
        from unnest(xpath('/rows/WORKFLOWCONFIG', x)) e;
    end if;
    update lms_wfstages set rolenames = array(select trim(n) from unnest(string_to_array(
                            regexp_replace(params, '^\[roleName:(.*)\]$', '\1'), ',')) n where trim(n) <> '');
    if v_error is null and not exists (select 1 from lms_wfstages) then
        v_error := 'No workflow stages were sent';
    end if;
    if v_error is null then
        for s in select * from lms_wfstages loop
            if s.modid is null or not exists (select 1 from modulemaster m where m.moduleid = s.modid and m.isworkflow = 1) then
                v_error := 'Module ' || coalesce(s.modid::text, '') || ' has no workflow'; exit;
            elsif s.custid <> 0 and not exists (select 1 from customermaster c where c.custpkid = s.custid and c.isdelete = 0) then
                v_error := 'Customer ' || s.custid || ' does not exist'; exit;
            elsif coalesce(s.stagename, '') = '' or coalesce(s.stageno, 0) <= 0 then
                v_error := 'Every stage needs a name and a stage number above 0'; exit;
            elsif s.afterreject < 0 or s.afterreject >= s.stageno then
                v_error := 'Stage ' || s.stageno || ' can only go back to an earlier stage after rejection'; exit;
            elsif (select count(*) from lms_wfstages t where t.modid = s.modid and t.custid = s.custid and t.stageno = s.stageno) > 1 then
                v_error := 'Stage number ' || s.stageno || ' is sent twice'; exit;
            elsif cardinality(s.rolenames) = 0 then
                v_error := 'Stage ' || s.stagename || ' needs at least one role'; exit;
            end if;
            foreach v_role in array s.rolenames loop
                if not exists (select 1 from rolemaster r where upper(trim(r.rolename)) = upper(v_role)) then
                    v_error := 'Role ' || v_role || ' does not exist'; exit;
                end if;
            end loop;
            exit when v_error is not null;
        end loop;
    end if;
    if v_error is null then
        for s in select * from lms_wfstages order by modid, custid, stageno loop
            select workflowconfigid into v_id from workflowconfig
            where workflowmoduleid = s.modid and customerid = s.custid and workflowstagenumber = s.stageno and isdelete = 0;
            if v_id is null then
                insert into workflowconfig (workflowmoduleid, customerid, workflowroleid, workflowstagename, workflowstagenumber,
                                            approvebuttonname, rejectbuttonname, stagenumberafterrejection, workflowparamaters, createdby)
                values (s.modid, s.custid, nullif(s.roleid, 0), s.stagename, s.stageno, s.approvename, s.rejectname,
                        s.afterreject, s.params, p_userid)
                returning workflowconfigid into v_id;
            else
                update workflowconfig
                   set workflowroleid = nullif(s.roleid, 0), workflowstagename = s.stagename, approvebuttonname = s.approvename,
                       rejectbuttonname = s.rejectname, stagenumberafterrejection = s.afterreject,
                       workflowparamaters = s.params, updatedby = p_userid, updateddate = localtimestamp
                 where workflowconfigid = v_id;
                delete from workflowconfigrole where workflowconfigid = v_id;
            end if;
            insert into workflowconfigrole (workflowconfigid, roleid)
            select distinct v_id, r.roleid from rolemaster r
            where upper(trim(r.rolename)) in (select upper(n) from unnest(s.rolenames) n);
            v_count := v_count + 1;
        end loop;
    end if;
    open v_cursor for
        select coalesce(v_error, 'Workflow configuration saved successfully (' || v_count || ' stage(s))') as "Result";
end $$;

-- The stages of a module (0: every module) for a customer, in stage order. p_userid is not needed.
create or replace function getworkflowconfig(p_userid int, p_workflowmoduleid text, p_customerid text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select w.workflowconfigid as "WORKFLOWCONFIGID", w.workflowmoduleid as "WORKFLOWMODULEID",
               w.workflowstagename as "WORKFLOWSTAGENAME", w.workflowstagenumber as "WORKFLOWSTAGENUMBER",
               w.approvebuttonname as "APPROVEBUTTONNAME", w.rejectbuttonname as "REJECTBUTTONNAME",
               w.stagenumberafterrejection as "STAGENUMBERAFTERREJECTION", m.modulename as "MODULENAME",
               w.workflowparamaters as "WORKFLOWPARAMATERS", c.customername as "CUSTOMERNAME"
        from workflowconfig w
        join modulemaster m on m.moduleid = w.workflowmoduleid
        left join customermaster c on c.custpkid = w.customerid
        where w.isdelete = 0
          and (coalesce(lms_int(p_workflowmoduleid), 0) = 0 or w.workflowmoduleid = lms_int(p_workflowmoduleid))
          and w.customerid = coalesce(lms_int(p_customerid), 0)
        order by m.menuid, m.sortorder, w.workflowmoduleid, w.workflowstagenumber;
end $$;

-- Removes one stage (it is kept, marked deleted, for the records that went through it).
create or replace function removeworkflowconfig(p_workflowconfigid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    n int;
begin
    update workflowconfig set isdelete = 1, updateddate = localtimestamp
     where workflowconfigid = p_workflowconfigid and isdelete = 0;
    get diagnostics n = row_count;
    open v_cursor for
        select case when n > 0 then 'Workflow stage removed successfully'
                    else 'Workflow stage not found' end as "Result";
end $$;
