-- ULBs (urban local bodies), their children (divisions and zones) and the children's limits,
-- ULB fund limits and allocations, wards and talathis: api/ULBMasterApi, api/ULBFundManagementApi,
-- api/WardMasterApi and api/TalathiMasterApi.
--
-- Maker and checker: the maker saves with status 2 and review status 1 (add), 4 (edit) or
-- 7 (delete); the checker answers with status 1 / review 2 (add approved), 0 / 3 (add rejected),
-- 1 / 5 (edit approved), 1 / 6 (edit rejected), 0 / 8 (delete approved), 1 / 9 (delete rejected).
-- An edit waits in the *edit table beside the master until the checker approves or rejects it.
-- A user whose usermaster row names no ULB (ulbid, ulbids) sees every ULB; a ULB user sees his own.

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------
create table if not exists ulbmaster (
    id               serial primary key,
    ulbid            varchar(50),            -- the ULB's own code
    ulbname          varchar(200) not null,
    population       varchar(50),
    area             varchar(50),
    longitude        varchar(50),
    latitude         varchar(50),
    stateid          int,                    -- LGD state code id
    districtid       int,                    -- LGD district code id
    tax_allocation   int not null default 0,
    audit_allocation int not null default 0,
    status           int not null default 2, -- 1 active, 0 inactive, 2 waiting for the checker
    reviewstatus     int not null default 1,
    isdelete         int not null default 0,
    createdby        int,
    createddate      timestamp not null default localtimestamp,
    updatedby        int,
    updateddate      timestamp
);
create unique index if not exists ulbmaster_name_idx on ulbmaster (lower(ulbname)) where isdelete = 0;

-- The changed values of a ULB while an edit waits for the checker.
create table if not exists ulbmasteredit (
    ulb_id           int primary key references ulbmaster (id),
    ulbid            varchar(50),
    ulbname          varchar(200),
    population       varchar(50),
    area             varchar(50),
    longitude        varchar(50),
    latitude         varchar(50),
    stateid          int,
    districtid       int,
    tax_allocation   int not null default 0,
    audit_allocation int not null default 0,
    status           int,
    reviewstatus     int,
    createdby        int,
    createddate      timestamp not null default localtimestamp
);

-- Children of a ULB: type 1 division, 2 zone. newname holds a name change until it is approved.
create table if not exists ulbchild (
    id           serial primary key,
    ulbid        int not null references ulbmaster (id),
    name         varchar(200) not null,
    newname      varchar(200),
    type         varchar(10),
    active       int not null default 0,
    isdelete     int not null default 0,
    reviewstatus int,
    createdby    varchar(50),
    createdon    timestamp not null default localtimestamp,
    updateby     varchar(50),
    updatedon    timestamp
);
create index if not exists ulbchild_ulbid_idx on ulbchild (ulbid);

-- The limit of each child; newlimit waits for the checker, childlimit is the approved one.
create table if not exists ulbchildlimit (
    childlimitid serial primary key,
    ulbid        int not null references ulbmaster (id),
    childid      int not null unique references ulbchild (id),
    childlimit   numeric(18,2),
    newlimit     numeric(18,2),
    oldlimit     numeric(18,2),
    utilized     numeric(18,2) not null default 0,
    status       int not null default 2,
    reviewstatus int not null default 1,
    remark       varchar(500),
    createdby    int,
    createddate  timestamp not null default localtimestamp,
    updatedby    int,
    updateddate  timestamp
);

-- Users may name their ULB and ULB child (the users area saves them).
alter table usermaster add column if not exists ulbchildid int;
alter table usermaster add column if not exists ulbids varchar(500);

-- ---------------------------------------------------------------------------------------------
-- Helpers
-- ---------------------------------------------------------------------------------------------
create or replace function lms35_int(p text) returns int
language sql immutable as $$
    select case when btrim(p) ~ '^-?[0-9]+$' then btrim(p)::int end
$$;

create or replace function lms35_num(p text) returns numeric
language sql immutable as $$
    select case when btrim(p) ~ '^-?[0-9]+(\.[0-9]+)?$' then btrim(p)::numeric end
$$;

create or replace function lms35_requesttype(p_reviewstatus int) returns text
language sql immutable as $$
    select case p_reviewstatus
        when 1 then 'Pending for Add'    when 2 then 'Add Approved'    when 3 then 'Add Rejected'
        when 4 then 'Pending for Edit'   when 5 then 'Edit Approved'   when 6 then 'Edit Rejected'
        when 7 then 'Pending for Delete' when 8 then 'Delete Approved' when 9 then 'Delete Rejected'
        else '' end
$$;

create or replace function lms35_statustype(p_status int) returns text
language sql immutable as $$
    select case p_status when 1 then 'Active' when 0 then 'Inactive' when 2 then 'Pending' else '' end
$$;

-- The encrypted first name of a user (the code decrypts it).
create or replace function lms35_username(p_userid int) returns text
language sql stable as $$
    select coalesce((select firstname from usermaster where userid = p_userid), '')
$$;

-- The ULBs a user may see: his own (ulbid, ulbids), or every one when he names none.
create or replace function lms35_userulbs(p_userid int) returns setof int
language plpgsql stable as $$
declare
    u record;
begin
    select coalesce(ulbid, 0) as ulbid, coalesce(ulbids, '') as ulbids into u
      from usermaster where userid = p_userid;
    if not found or (u.ulbid = 0 and btrim(u.ulbids) = '') then
        return query select id from ulbmaster;
    else
        return query select id from ulbmaster
                      where id = u.ulbid
                         or id::text = any (string_to_array(regexp_replace(u.ulbids, '\s', '', 'g'), ','));
    end if;
end $$;

-- The ULB child a user is bound to, if any.
create or replace function lms35_userchild(p_userid int) returns int
language sql stable as $$
    select nullif(ulbchildid, 0) from usermaster where userid = p_userid
$$;

-- "Column [asc|desc]" as the grids send it, when the column is one of the result's; else the default.
create or replace function lms35_orderby(p_sort text, p_columns text[], p_default text) returns text
language plpgsql immutable as $$
declare
    m text[];
begin
    m := regexp_match(btrim(coalesce(p_sort, '')), '^([A-Za-z_0-9]+)(\s+(asc|desc))?$', 'i');
    if m is null or not (lower(m[1]) = any (p_columns)) then
        return p_default;
    end if;
    return format('%I %s', lower(m[1]), coalesce(lower(m[3]), 'asc'));
end $$;

-- ---------------------------------------------------------------------------------------------
-- ULB master
-- ---------------------------------------------------------------------------------------------
create or replace function udpinsertupdateulbmaster(
    p_id int, p_ulbid text, p_ulbname text, p_population text, p_area text, p_longitude text,
    p_latitude text, p_status text, p_createdby text, p_updatedby text, p_isdelete text,
    p_reviewstatus text, p_stateid text, p_districtid text, p_tax_allocation text,
    p_audit_allocation text, p_cursor inout refcursor)
language plpgsql as $$
declare
    v_id int := coalesce(p_id, 0);
    v_status int := coalesce(lms35_int(p_status), 2);
    v_review int := coalesce(lms35_int(p_reviewstatus), 1);
    v_user int := coalesce(lms35_int(p_updatedby), lms35_int(p_createdby));
    v_msg text;
begin
    if v_id = 0 then
        if btrim(coalesce(p_ulbname, '')) = '' then
            v_msg := 'ULB name is required';
        elsif exists (select 1 from ulbmaster where lower(ulbname) = lower(btrim(p_ulbname)) and isdelete = 0) then
            v_msg := 'ULB name already exists';
        else
            insert into ulbmaster (ulbid, ulbname, population, area, longitude, latitude, stateid, districtid,
                                   tax_allocation, audit_allocation, status, reviewstatus, createdby)
            values (p_ulbid, btrim(p_ulbname), p_population, p_area, p_longitude, p_latitude,
                    lms35_int(p_stateid), lms35_int(p_districtid), coalesce(lms35_int(p_tax_allocation), 0),
                    coalesce(lms35_int(p_audit_allocation), 0), v_status, v_review, lms35_int(p_createdby))
            returning id into v_id;
            v_msg := case when v_status = 2 then 'ULB details have been sent to checker for review'
                          else 'ULB details saved successfully' end;
        end if;
    elsif not exists (select 1 from ulbmaster where id = v_id and isdelete = 0) then
        v_msg := 'ULB not found';
        v_id := 0;
    elsif v_review = 4 and exists (select 1 from ulbmaster where lower(ulbname) = lower(btrim(p_ulbname))
                                                          and isdelete = 0 and id <> v_id) then
        v_msg := 'ULB name already exists';
        v_id := 0;
    elsif v_review = 4 then
        -- an edit: the new values wait beside the master
        insert into ulbmasteredit (ulb_id, ulbid, ulbname, population, area, longitude, latitude, stateid,
                                   districtid, tax_allocation, audit_allocation, status, reviewstatus, createdby)
        values (v_id, p_ulbid, btrim(p_ulbname), p_population, p_area, p_longitude, p_latitude,
                lms35_int(p_stateid), lms35_int(p_districtid), coalesce(lms35_int(p_tax_allocation), 0),
                coalesce(lms35_int(p_audit_allocation), 0), v_status, v_review, v_user)
        on conflict (ulb_id) do update set
            ulbid = excluded.ulbid, ulbname = excluded.ulbname, population = excluded.population,
            area = excluded.area, longitude = excluded.longitude, latitude = excluded.latitude,
            stateid = excluded.stateid, districtid = excluded.districtid,
            tax_allocation = excluded.tax_allocation, audit_allocation = excluded.audit_allocation,
            status = excluded.status, reviewstatus = excluded.reviewstatus, createdby = excluded.createdby,
            createddate = localtimestamp;
        update ulbmaster set reviewstatus = 4, updatedby = v_user, updateddate = localtimestamp where id = v_id;
        v_msg := 'ULB details have been sent to checker for review';
    elsif v_review = 5 then
        -- edit approved: the waiting values become the master's
        update ulbmaster m set ulbid = e.ulbid, ulbname = e.ulbname, population = e.population, area = e.area,
               longitude = e.longitude, latitude = e.latitude, stateid = e.stateid, districtid = e.districtid,
               tax_allocation = e.tax_allocation, audit_allocation = e.audit_allocation
          from ulbmasteredit e where e.ulb_id = m.id and m.id = v_id;
        delete from ulbmasteredit where ulb_id = v_id;
        update ulbmaster set status = v_status, reviewstatus = 5, updatedby = v_user, updateddate = localtimestamp
         where id = v_id;
        update ulbchild set name = coalesce(newname, name) where ulbid = v_id;
        v_msg := 'ULB details approved successfully';
    elsif v_review = 6 then
        delete from ulbmasteredit where ulb_id = v_id;
        update ulbmaster set status = v_status, reviewstatus = 6, updatedby = v_user, updateddate = localtimestamp
         where id = v_id;
        update ulbchild set newname = name where ulbid = v_id;
        v_msg := 'ULB details rejected successfully';
    elsif v_review = 8 then
        update ulbmaster set status = 0, reviewstatus = 8, isdelete = 1, updatedby = v_user, updateddate = localtimestamp
         where id = v_id;
        v_msg := 'ULB deleted successfully';
    else
        -- add approved (2) or rejected (3), delete asked (7; the ULB stays as it is meanwhile) or
        -- rejected (9), or a plain change
        update ulbmaster set status = case when v_review = 7 then status else v_status end, reviewstatus = v_review, updatedby = v_user, updateddate = localtimestamp,
               isdelete = coalesce(lms35_int(p_isdelete), isdelete)
         where id = v_id;
        v_msg := case v_review when 2 then 'ULB details approved successfully'
                               when 3 then 'ULB details rejected successfully'
                               when 7 then 'ULB details have been sent to checker for review'
                               when 9 then 'ULB details rejected successfully'
                               else 'ULB details saved successfully' end;
    end if;
    open p_cursor for select v_msg as "Message", v_id as "CurrentId";
end $$;

-- A new child (the code sends no p_Id for it).
create or replace function sp_insert_ulbchild(
    p_ulbid text, p_name text, p_type text, p_active int, p_isdelete text, p_createdby text, p_updatedby text)
returns int language plpgsql as $$
declare
    v_id int;
begin
    insert into ulbchild (ulbid, name, newname, type, active, isdelete, createdby, updateby)
    values (lms35_int(p_ulbid), p_name, p_name, p_type, coalesce(p_active, 0),
            coalesce(lms35_int(p_isdelete), 0), p_createdby, p_updatedby)
    returning id into v_id;
    return v_id;
end $$;

-- A child changed with its ULB: a new name waits in newname until the ULB's edit is approved.
create or replace function sp_update_ulbchild(
    p_id int, p_ulbid text, p_name text, p_type text, p_active int, p_isdelete text, p_reviewstatus int,
    p_updatedby text)
returns int language plpgsql as $$
begin
    update ulbchild
       set newname = case when p_reviewstatus = 6 then name else p_name end,
           name = case when p_reviewstatus in (2, 5) then p_name else name end,
           type = coalesce(p_type, type), active = coalesce(p_active, active),
           isdelete = coalesce(lms35_int(p_isdelete), isdelete), reviewstatus = p_reviewstatus,
           updateby = p_updatedby, updatedon = localtimestamp
     where id = p_id and ulbid = lms35_int(p_ulbid);
    return p_id;
end $$;

-- The ULB rows of the grid: not deleted, seen by the user, filtered by name and status.
create or replace function lms35_ulbrows(p_userid int, p_ulbname text, p_status text) returns setof ulbmaster
language sql stable as $$
    select m.* from ulbmaster m
     where m.isdelete = 0
       and m.id in (select lms35_userulbs(p_userid))
       and (coalesce(p_ulbname, '') = '' or m.ulbname ilike '%' || p_ulbname || '%')
       and (coalesce(p_status, '') = '' or m.status::text = p_status or lms35_statustype(m.status) ilike p_status)
$$;

-- One page of the ULBs the user sees, filtered by name and status; then the count.
create or replace function get_ulbdeatils_data(
    p_userid int, p_pageno int, p_pagesize int, p_ulbname text, p_status text,
    p_cursor inout refcursor, p_cursorcount inout refcursor)
language plpgsql as $$
declare
    v_size int := case when coalesce(p_pagesize, 0) > 0 then p_pagesize else 2147483647 end;
    v_offset int := greatest(coalesce(p_pageno, 1) - 1, 0) * (case when coalesce(p_pagesize, 0) > 0 then p_pagesize else 0 end);
begin
    open p_cursor for
        select m.id as "Id", m.ulbid as "ULBID", m.ulbname as "ULBName", m.population as "POPULATION",
               m.area as "AREA", m.longitude as "Longitude", m.latitude as "Latitude", m.status as "Status",
               m.reviewstatus as "ReviewStatus", m.isdelete as "IsDelete",
               lms35_username(m.createdby) as "CreatedBy", m.createddate as "CREATEDDATE",
               lms35_username(m.updatedby) as "UpdatedBy", m.updateddate as "UpdatedDate",
               m.createdby as "CreatedById", lms35_statustype(m.status) as "Status_Type",
               lms35_requesttype(m.reviewstatus) as "RequestType", m.stateid as "STATEID",
               m.districtid as "DISTRICTID"
          from lms35_ulbrows(p_userid, p_ulbname, p_status) m
         order by coalesce(m.updateddate, m.createddate) desc, m.id desc
         limit v_size offset v_offset;
    open p_cursorcount for select count(*) as "Count" from lms35_ulbrows(p_userid, p_ulbname, p_status);
end $$;

-- One ULB as it stands (first cursor) and as its waiting edit would make it (second).
create or replace function get_ulbdeatils_byid_data(
    p_userid int, p_ulbid int, p_cursor inout refcursor, p_cursor2 inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select m.id as "Id", m.ulbid as "ULBID", m.ulbname as "ULBName", m.population as "POPULATION",
               m.area as "AREA", m.longitude as "Longitude", m.latitude as "Latitude", m.status as "Status",
               m.reviewstatus as "ReviewStatus", m.stateid as "StateId", m.districtid as "DistrictId",
               m.tax_allocation as "Tax_allocation", m.audit_allocation as "Audit_allocation",
               m.isdelete as "IsDelete", m.createdby as "CreatedBy", m.createddate as "CREATEDDATE",
               m.updatedby as "UpdatedBy", m.updateddate as "UpdatedDate"
          from ulbmaster m
         where m.id = p_ulbid and m.id in (select lms35_userulbs(p_userid));
    open p_cursor2 for
        select m.id as "Id", e.ulbid as "ULB_ID", e.ulbname as "ULBName", e.population as "POPULATION",
               e.area as "AREA", e.longitude as "Longitude", e.latitude as "Latitude", e.status as "Status",
               e.reviewstatus as "ReviewStatus", e.stateid as "StateId", e.districtid as "DistrictId",
               e.tax_allocation as "Tax_allocation", e.audit_allocation as "Audit_allocation",
               m.isdelete as "IsDelete", e.createdby as "CreatedBy", e.createddate as "CREATEDDATE",
               m.updatedby as "UpdatedBy", m.updateddate as "UpdatedDate"
          from ulbmaster m join ulbmasteredit e on e.ulb_id = m.id
         where m.id = p_ulbid and m.id in (select lms35_userulbs(p_userid));
end $$;

-- The children of a ULB (NAME as approved, NEWNAME as last saved); then their count.
create or replace function get_ulbchilddeatils_data(p_ulbid int, p_cursor inout refcursor, p_cursorcount inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select c.id as "Id", c.ulbid as "ULBID", c.name as "NAME", coalesce(c.newname, c.name) as "NEWNAME",
               c.type as "TYPE", c.active as "ACTIVE", c.isdelete as "ISDELETE", c.createdby as "CREATEDBY",
               c.updateby as "UPDATEBY", c.createdon as "CREATEDON", c.updatedon as "UPDATEDON"
          from ulbchild c
         where c.ulbid = p_ulbid and c.isdelete = 0
         order by c.id;
    open p_cursorcount for select count(*) as "Count" from ulbchild where ulbid = p_ulbid and isdelete = 0;
end $$;

-- Deletes a ULB (it stays in the table, marked deleted) and answers what it was.
create or replace function udp_delete_ulb(p_userid text, p_ulbid int, p_cursor inout refcursor)
language plpgsql as $$
begin
    update ulbmaster set isdelete = 1, status = 0, reviewstatus = 8, updatedby = lms35_int(p_userid),
                         updateddate = localtimestamp
     where id = p_ulbid and isdelete = 0;
    open p_cursor for
        select ulbname as "ULBNAME", status as "STATUS", isdelete as "ISDELETE", updatedby as "UPDATEDBY",
               updateddate as "UPDATEDDATE", 'ULB deleted successfully' as "MESSAGE"
          from ulbmaster
         where id = p_ulbid and isdelete = 1 and found;
end $$;

-- ---------------------------------------------------------------------------------------------
-- ULB fund limits and allocations
-- ---------------------------------------------------------------------------------------------
-- The limit of a ULB under a budget sanction (made by the budgets area's sanction save).
create table if not exists ulblimitdetail (
    id              serial primary key,
    sanctionid      int,
    ulbid           int not null references ulbmaster (id),
    financialyear   varchar(20),
    sanctionamount  numeric(18,2) not null default 0,
    allocatedlimit  numeric(18,2) not null default 0,
    balancelimit    numeric(18,2) not null default 0,
    ulbaandoelimit  numeric(18,2) not null default 0,
    ulbieclimit     numeric(18,2) not null default 0,
    status          int not null default 2,
    reviewstatus    int not null default 1,
    isdelete        int not null default 0,
    createdby       int,
    createddate     timestamp not null default localtimestamp,
    updatedby       int,
    updateddate     timestamp
);
create index if not exists ulblimitdetail_ulbid_idx on ulblimitdetail (ulbid);

-- A changed limit waiting for the checker (ULBFUNDAUTHORIZE approves or rejects it).
create table if not exists ulblimitdetailedit (
    editedlimitid    serial primary key,
    ulblimitdetailid int not null references ulblimitdetail (id),
    sanctionamount   numeric(18,2),
    allocatedlimit   numeric(18,2),
    balancelimit     numeric(18,2),
    ulbaandoelimit   numeric(18,2),
    ulbieclimit      numeric(18,2),
    status           int not null default 2,
    reviewstatus     int not null default 4,
    createdby        int,
    createddate      timestamp not null default localtimestamp
);

-- Funds allocated (released) to a ULB in a financial year, split into A&OE, IEC and project
-- parts; the outstanding amounts fall as payments use them.
create table if not exists ulbfundallocation (
    id                  serial primary key,
    ulbid               int not null references ulbmaster (id),
    ulblimitdetailid    int references ulblimitdetail (id),
    financialyear       varchar(20) not null,
    allocateddate       timestamp not null default localtimestamp,
    amount              numeric(18,2) not null default 0,
    anoeamount          numeric(18,2) not null default 0,
    iecamount           numeric(18,2) not null default 0,
    projectamount       numeric(18,2) not null default 0,
    outstandingamount   numeric(18,2) not null default 0,
    anoeoutstanding     numeric(18,2) not null default 0,
    iecoutstanding      numeric(18,2) not null default 0,
    projectoutstanding  numeric(18,2) not null default 0,
    createdby           int,
    createddate         timestamp not null default localtimestamp
);
create index if not exists ulbfundallocation_ulbid_idx on ulbfundallocation (ulbid, financialyear);

-- The approved, unused limit of a ULB.
create or replace function lms35_unutilized(p_ulbid int) returns numeric
language sql stable as $$
    select coalesce(sum(balancelimit), 0) from ulblimitdetail
     where ulbid = p_ulbid and isdelete = 0 and status = 1
$$;

-- ---------------------------------------------------------------------------------------------
-- ULB lists
-- ---------------------------------------------------------------------------------------------
-- The active ULBs the user sees, with their unused limit and how the user is bound to them.
create or replace function getulbmasterlimitforchild(p_userid int, p_cursor inout refcursor)
language plpgsql as $$
declare
    v_ulb int := coalesce((select ulbid from usermaster where userid = p_userid), 0);
    v_ulbs text := coalesce((select ulbids from usermaster where userid = p_userid), '');
    v_child int := lms35_userchild(p_userid);
begin
    open p_cursor for
        select m.id as "Id", m.ulbname as "ULBName", lms35_unutilized(m.id) as "Unutilized",
               case when exists (select 1 from ulbchild c where c.ulbid = m.id and c.isdelete = 0 and c.active = 1)
                    then '1' else '0' end as "hasChild",
               case when v_child is null then 1 else 0 end as "parentTran",
               case when m.id = v_ulb or m.id::text = any (string_to_array(regexp_replace(v_ulbs, '\s', '', 'g'), ','))
                    then 1 else 0 end as "IsUserUlbUser",
               case when exists (select 1 from ulbchild c where c.id = v_child and c.ulbid = m.id)
                    then 1 else 0 end as "IsUserChildUser"
          from ulbmaster m
         where m.isdelete = 0 and m.status = 1 and m.id in (select lms35_userulbs(p_userid))
         order by m.ulbname;
end $$;

-- The active ULBs the user sees, then all their active children (matched by ULBID in the code).
create or replace function getactiveulbfordashboard(p_userid int, p_cursor inout refcursor, p_cursorchild inout refcursor)
language plpgsql as $$
declare
    v_child int := lms35_userchild(p_userid);
begin
    open p_cursor for
        select m.id as "Id", m.ulbname as "ULBName",
               case when exists (select 1 from ulbchild c where c.ulbid = m.id and c.isdelete = 0 and c.active = 1)
                    then '1' else '0' end as "hasChild"
          from ulbmaster m
         where m.isdelete = 0 and m.status = 1 and m.id in (select lms35_userulbs(p_userid))
         order by m.ulbname;
    open p_cursorchild for
        select c.ulbid as "ULBID", c.id as "Id", c.name as "Name"
          from ulbchild c join ulbmaster m on m.id = c.ulbid
         where c.isdelete = 0 and c.active = 1 and m.isdelete = 0 and m.status = 1
           and m.id in (select lms35_userulbs(p_userid))
           and (v_child is null or c.id = v_child)
         order by c.ulbid, c.id;
end $$;

-- ULBs for the report filters (the user id comes as text).
create or replace function getulbdetailsbyuser_forreports(p_userid text, p_result inout refcursor)
language plpgsql as $$
begin
    open p_result for
        select m.id as "ID", m.ulbname as "ULBNAME"
          from ulbmaster m
         where m.isdelete = 0 and m.status = 1
           and m.id in (select lms35_userulbs(coalesce(lms35_int(p_userid), 0)))
         order by m.ulbname;
end $$;

-- The active children of a ULB that the user may act for: his own child, or all of them.
create or replace function lms35_userchildren(p_ulbid int, p_userid int)
returns table (id int, name varchar) language sql stable as $$
    select c.id, c.name from ulbchild c
     where c.ulbid = p_ulbid and c.isdelete = 0 and c.active = 1
       and p_ulbid in (select lms35_userulbs(p_userid))
       and (lms35_userchild(p_userid) is null or c.id = lms35_userchild(p_userid))
     order by c.name
$$;

create or replace function get_user_ulb_details_for_payment(p_ulbid int, p_userid int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select id as "ID", name as "Name" from lms35_userchildren(p_ulbid, p_userid);
end $$;

create or replace function getulbchilddetailsbyuseridandulbid_forreports(p_ulbid int, p_userid int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select id as "ID", name as "Name" from lms35_userchildren(p_ulbid, p_userid);
end $$;

-- The ULBs for the ward form.
create or replace function getallulb(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select m.id as "Id", m.ulbname as "ULBName"
          from ulbmaster m
         where m.isdelete = 0 and m.status = 1 and m.id in (select lms35_userulbs(v_userid));
end $$;

-- ---------------------------------------------------------------------------------------------
-- Limits of the children
-- ---------------------------------------------------------------------------------------------
-- The active children of a ULB with their limits; then FLAG 1 while a limit waits for the checker.
create or replace function getulbchildbyid(p_ulbid int, p_cursor inout refcursor, p_cursor_status inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select c.id as "CHILDID", c.ulbid as "ULBID", c.name as "CHILDNAME", coalesce(lms35_int(c.type), 0) as "CHILDTYPE",
               l.childlimitid as "CHILDLIMITID", coalesce(l.newlimit, l.childlimit) as "CHILDLIMIT",
               coalesce(l.status, 0) as "STATUS", coalesce(l.reviewstatus, 0) as "REVIEWSTATUS",
               lms35_statustype(l.status) as "Status_Type", coalesce(lms35_requesttype(l.reviewstatus), '') as "RequestType",
               coalesce(l.childlimit, 0) as "AllocatedLimit",
               coalesce(l.childlimit, 0) - coalesce(l.utilized, 0) as "outstandingbalance",
               l.remark as "Remark"
          from ulbchild c left join ulbchildlimit l on l.childid = c.id
         where c.ulbid = p_ulbid and c.isdelete = 0 and c.active = 1
         order by c.id;
    open p_cursor_status for
        select case when exists (select 1 from ulbchildlimit where ulbid = p_ulbid and reviewstatus in (1, 4))
                    then 1 else 0 end as "FLAG";
end $$;

-- Saves one child's limit: the maker's new limit waits (review 1 or 4); the checker approves
-- (2, 5) or rejects (3, 6) it.
create or replace function updateinsertulbchildlimit(
    p_childlimitid int, p_ulbid int, p_childid int, p_newlimit numeric, p_oldlimit numeric, p_status int,
    p_reviewstatus int, p_createdby int, p_updatedby int, p_remark text, p_message out text)
language plpgsql as $$
declare
    l ulbchildlimit;
begin
    select * into l from ulbchildlimit
     where childlimitid = nullif(p_childlimitid, 0) or (coalesce(p_childlimitid, 0) = 0 and childid = p_childid);
    if not exists (select 1 from ulbchild where id = p_childid and ulbid = p_ulbid and isdelete = 0) then
        p_message := 'ULB child not found';
    elsif l.childlimitid is null then
        insert into ulbchildlimit (ulbid, childid, newlimit, oldlimit, status, reviewstatus, remark, createdby)
        values (p_ulbid, p_childid, p_newlimit, 0, coalesce(p_status, 2), coalesce(nullif(p_reviewstatus, 0), 1),
                p_remark, nullif(p_createdby, 0));
        p_message := 'Limit sent to checker for review';
    elsif p_reviewstatus in (2, 5) then
        update ulbchildlimit set oldlimit = childlimit, childlimit = coalesce(newlimit, childlimit), newlimit = null,
               status = coalesce(p_status, 1), reviewstatus = p_reviewstatus, remark = p_remark,
               updatedby = nullif(p_updatedby, 0), updateddate = localtimestamp
         where childlimitid = l.childlimitid;
        p_message := 'Limit approved successfully';
    elsif p_reviewstatus in (3, 6) then
        update ulbchildlimit set newlimit = null, status = coalesce(p_status, 1), reviewstatus = p_reviewstatus,
               remark = p_remark, updatedby = nullif(p_updatedby, 0), updateddate = localtimestamp
         where childlimitid = l.childlimitid;
        p_message := 'Limit rejected successfully';
    else
        update ulbchildlimit set newlimit = p_newlimit, status = coalesce(p_status, 2),
               reviewstatus = case when l.childlimit is null then 1 else 4 end, remark = p_remark,
               updatedby = nullif(p_updatedby, 0), updateddate = localtimestamp
         where childlimitid = l.childlimitid;
        p_message := 'Limit sent to checker for review';
    end if;
end $$;
