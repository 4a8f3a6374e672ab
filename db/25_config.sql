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
select setval('menumaster_menuid_seq', greatest((select max(menuid) from menumaster), 1));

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
select setval('modulemaster_moduleid_seq', greatest((select max(moduleid) from modulemaster), 1));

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
