-- ULBs (urban local bodies), their children (divisions and zones) and the children's limits,
-- ULB fund limits and allocations, wards and talathis: api/ULBMasterApi, api/ULBFundManagementApi,
-- api/WardMasterApi and api/TalathiMasterApi.
--
-- Maker and checker: the maker saves with status 2 and review status 1 (add), 4 (edit) or
-- 7 (delete); the checker answers with status 1 / review 2 (add approved), 0 / 3 (add rejected),
-- 1 / 5 (edit approved), 1 / 6 (edit rejected), 0 / 8 (delete approved), 1 / 9 (delete rejected).
-- An edit waits in the *edit table beside the master until the checker approves or rejects it.
-- A ULB belongs to the customer of the user who makes it (usermaster.bankcorpuser). A user whose
-- usermaster row names his ULBs (ulbid, ulbids) sees those; a customer's user sees the customer's
-- ULBs; a bank user sees every ULB.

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
    customerid       int,                    -- customermaster.custpkid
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

alter table ulbmaster add column if not exists customerid int; -- on a database loaded before it came
create index if not exists ulbmaster_customerid_idx on ulbmaster (customerid);

-- Users may name their ULB and ULB child and belong to a customer (the users area saves them).
alter table usermaster add column if not exists ulbchildid int;
alter table usermaster add column if not exists ulbids varchar(1000);
alter table usermaster add column if not exists bankcorpuser int not null default 0;

-- ---------------------------------------------------------------------------------------------
-- Helpers
-- ---------------------------------------------------------------------------------------------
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

-- The ULBs a user may see: his own (ulbid, ulbids), else his customer's, else every one.
create or replace function lms35_userulbs(p_userid int) returns setof int
language plpgsql stable as $$
declare
    u record;
begin
    select coalesce(ulbid, 0) as ulbid, coalesce(ulbids, '') as ulbids, coalesce(bankcorpuser, 0) as customerid
      into u from usermaster where userid = p_userid;
    if found and (u.ulbid <> 0 or btrim(u.ulbids) <> '') then
        return query select id from ulbmaster
                      where id = u.ulbid
                         or id::text = any (string_to_array(regexp_replace(u.ulbids, '\s', '', 'g'), ','));
    elsif found and u.customerid <> 0 then
        return query select id from ulbmaster where customerid = u.customerid;
    else
        return query select id from ulbmaster;
    end if;
end $$;

-- The ULB child a user is bound to, if any.
create or replace function lms35_userchild(p_userid int) returns int
language sql stable as $$
    select nullif(ulbchildid, 0) from usermaster where userid = p_userid
$$;

-- "Column [asc|desc]" when the column is one of the result's, or a bare "asc"/"desc" for the
-- default column; else the default order.
create or replace function lms35_orderby(p_sort text, p_columns text[], p_default text) returns text
language plpgsql immutable as $$
declare
    m text[];
begin
    if lower(btrim(coalesce(p_sort, ''))) in ('asc', 'desc') then
        -- a bare direction turns the default order
        return regexp_replace(p_default, '\s(asc|desc)$', '') || ' ' || lower(btrim(p_sort));
    end if;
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
    v_status int := coalesce(lms_int(p_status), 2);
    v_review int := coalesce(lms_int(p_reviewstatus), 1);
    v_user int := coalesce(lms_int(p_updatedby), lms_int(p_createdby));
    v_msg text;
begin
    if v_id = 0 then
        if btrim(coalesce(p_ulbname, '')) = '' then
            v_msg := 'ULB name is required';
        elsif exists (select 1 from ulbmaster where lower(ulbname) = lower(btrim(p_ulbname)) and isdelete = 0) then
            v_msg := 'ULB name already exists';
        else
            insert into ulbmaster (ulbid, ulbname, population, area, longitude, latitude, stateid, districtid,
                                   tax_allocation, audit_allocation, customerid, status, reviewstatus, createdby)
            values (p_ulbid, btrim(p_ulbname), p_population, p_area, p_longitude, p_latitude,
                    lms_int(p_stateid), lms_int(p_districtid), coalesce(lms_int(p_tax_allocation), 0),
                    coalesce(lms_int(p_audit_allocation), 0),
                    (select nullif(bankcorpuser, 0) from usermaster where userid = lms_int(p_createdby)),
                    v_status, v_review, lms_int(p_createdby))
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
                lms_int(p_stateid), lms_int(p_districtid), coalesce(lms_int(p_tax_allocation), 0),
                coalesce(lms_int(p_audit_allocation), 0), v_status, v_review, v_user)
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
               isdelete = coalesce(lms_int(p_isdelete), isdelete)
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
    values (lms_int(p_ulbid), p_name, p_name, p_type, coalesce(p_active, 0),
            coalesce(lms_int(p_isdelete), 0), p_createdby, p_updatedby)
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
           isdelete = coalesce(lms_int(p_isdelete), isdelete), reviewstatus = p_reviewstatus,
           updateby = p_updatedby, updatedon = localtimestamp
     where id = p_id and ulbid = lms_int(p_ulbid);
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
    update ulbmaster set isdelete = 1, status = 0, reviewstatus = 8, updatedby = lms_int(p_userid),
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
-- parts; the outstanding amounts fall as payments use them. The ULB fund checker's approval of a
-- limit (ULBFUNDAUTHORIZE) makes its allocation.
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
           and m.id in (select lms35_userulbs(coalesce(lms_int(p_userid), 0)))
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
        select c.id as "CHILDID", c.ulbid as "ULBID", c.name as "CHILDNAME", coalesce(lms_int(c.type), 0) as "CHILDTYPE",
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

-- ---------------------------------------------------------------------------------------------
-- Wards
-- ---------------------------------------------------------------------------------------------
create table if not exists wardmaster (
    wardid       serial primary key,
    wardnumber   varchar(50) not null,
    wardname     varchar(200) not null,
    ulbid        int not null references ulbmaster (id),
    childulbid   int references ulbchild (id),
    status       int not null default 2,
    reviewstatus int not null default 1,
    isdelete     int not null default 0,
    createdby    int,
    createddate  timestamp not null default localtimestamp,
    updatedby    int,
    updateddate  timestamp
);
create index if not exists wardmaster_ulbid_idx on wardmaster (ulbid);

-- The changed values of a ward while an edit waits for the checker.
create table if not exists wardmasteredit (
    wardid      int primary key references wardmaster (wardid),
    wardnumber  varchar(50),
    wardname    varchar(200),
    ulbid       int,
    createdby   int,
    createddate timestamp not null default localtimestamp
);

-- Saves a ward (maker and checker as for ULBs); answers Message and CurrentId (0 when refused).
create or replace function udpinsertupdatewardmaster(
    p_wardid int, p_wardnumber text, p_wardname text, p_ulb text, p_reviewstatus int,
    p_wardmasterstatus text, p_loggedinuser int, p_createdby text, p_updtedby text, p_cursor inout refcursor)
language plpgsql as $$
declare
    v_id int := coalesce(p_wardid, 0);
    v_ulb int := lms_int(p_ulb);
    v_status int := coalesce(lms_int(p_wardmasterstatus), 2);
    v_review int := coalesce(nullif(p_reviewstatus, 0), 1);
    v_user int := coalesce(nullif(p_loggedinuser, 0), lms_int(p_updtedby), lms_int(p_createdby));
    v_msg text;
begin
    if (v_id = 0 or v_review = 4)
       and (btrim(coalesce(p_wardnumber, '')) = '' or btrim(coalesce(p_wardname, '')) = '' or v_ulb is null) then
        v_msg := 'Ward number, ward name and ULB are required';
        v_id := 0;
    elsif (v_id = 0 or v_review = 4)
          and not exists (select 1 from ulbmaster where id = v_ulb and isdelete = 0) then
        v_msg := 'ULB not found';
        v_id := 0;
    elsif (v_id = 0 or v_review = 4)
          and exists (select 1 from wardmaster where ulbid = v_ulb and lower(wardnumber) = lower(btrim(p_wardnumber))
                                                 and isdelete = 0 and wardid <> v_id) then
        v_msg := 'Ward number already exists for this ULB';
        v_id := 0;
    elsif v_id = 0 then
        insert into wardmaster (wardnumber, wardname, ulbid, status, reviewstatus, createdby)
        values (btrim(p_wardnumber), btrim(p_wardname), v_ulb, v_status, v_review, v_user)
        returning wardid into v_id;
        v_msg := case when v_status = 2 then 'Ward details have been sent to checker for review'
                      else 'Ward details saved successfully' end;
    elsif not exists (select 1 from wardmaster where wardid = v_id and isdelete = 0) then
        v_msg := 'Ward not found';
        v_id := 0;
    elsif v_review = 4 then
        insert into wardmasteredit (wardid, wardnumber, wardname, ulbid, createdby)
        values (v_id, btrim(p_wardnumber), btrim(p_wardname), v_ulb, v_user)
        on conflict (wardid) do update set wardnumber = excluded.wardnumber, wardname = excluded.wardname,
               ulbid = excluded.ulbid, createdby = excluded.createdby, createddate = localtimestamp;
        update wardmaster set reviewstatus = 4, updatedby = v_user, updateddate = localtimestamp where wardid = v_id;
        v_msg := 'Ward details have been sent to checker for review';
    elsif v_review = 5 then
        update wardmaster w set wardnumber = e.wardnumber, wardname = e.wardname, ulbid = e.ulbid
          from wardmasteredit e where e.wardid = w.wardid and w.wardid = v_id;
        delete from wardmasteredit where wardid = v_id;
        update wardmaster set status = v_status, reviewstatus = 5, updatedby = v_user, updateddate = localtimestamp
         where wardid = v_id;
        v_msg := 'Ward details approved successfully';
    elsif v_review = 6 then
        delete from wardmasteredit where wardid = v_id;
        update wardmaster set status = v_status, reviewstatus = 6, updatedby = v_user, updateddate = localtimestamp
         where wardid = v_id;
        v_msg := 'Ward details rejected successfully';
    else
        update wardmaster set status = case when v_review = 7 then status else v_status end, reviewstatus = v_review,
               isdelete = case when v_review = 8 then 1 else isdelete end,
               updatedby = v_user, updateddate = localtimestamp
         where wardid = v_id;
        v_msg := case v_review when 2 then 'Ward details approved successfully'
                               when 3 then 'Ward details rejected successfully'
                               when 7 then 'Ward details have been sent to checker for review'
                               when 8 then 'Ward deleted successfully'
                               when 9 then 'Ward details rejected successfully'
                               else 'Ward details saved successfully' end;
    end if;
    open p_cursor for select v_msg as "Message", v_id as "CurrentId";
end $$;

-- The wards the user sees (of his ULBs, not deleted) with the grid's filters.
create or replace function lms35_wardrows(
    p_userid int, p_wardid int, p_wardnumber text, p_wardname text, p_ulb text, p_status text,
    p_requesttype text, p_createdby text, p_createddate timestamp)
returns table (wardid int, wardnumber varchar, wardname varchar, ulbid int, ulbname varchar, status int,
               reviewstatus int, createdby int, createdname text, sortdate timestamp)
language sql stable as $$
    select w.wardid, w.wardnumber, w.wardname, w.ulbid, m.ulbname, w.status, w.reviewstatus, w.createdby,
           lms35_username(w.createdby), coalesce(w.updateddate, w.createddate)
      from wardmaster w join ulbmaster m on m.id = w.ulbid
     where w.isdelete = 0
       and w.ulbid in (select lms35_userulbs(p_userid))
       and (coalesce(p_wardid, 0) = 0 or w.wardid = p_wardid)
       and (coalesce(p_wardnumber, '') = '' or w.wardnumber ilike '%' || p_wardnumber || '%')
       and (coalesce(p_wardname, '') = '' or w.wardname ilike '%' || p_wardname || '%')
       and (coalesce(p_ulb, '') = '' or w.ulbid::text = p_ulb or m.ulbname ilike '%' || p_ulb || '%')
       and (coalesce(p_status, '') = '' or w.status::text = p_status or lms35_statustype(w.status) ilike p_status)
       and (coalesce(p_requesttype, '') = '' or w.reviewstatus::text = p_requesttype)
       and (coalesce(p_createdby, '') = '' or lms35_username(w.createdby) = p_createdby or w.createdby::text = p_createdby)
       and (p_createddate is null or w.createddate::date = p_createddate::date)
$$;

-- One page of wards (sorted as asked, newest first by default); then the count.
create or replace function getwardmaster(
    v_userid int, v_wardid int, v_pageno int, v_pagesize int, v_wardnumber text, v_wardname text, v_ulb text,
    v_status text, v_requesttype text, v_createdby text, v_createddate timestamp, v_sortorder text,
    v_cursor inout refcursor, v_cursor1 inout refcursor)
language plpgsql as $$
declare
    v_size int := case when coalesce(v_pagesize, 0) > 0 then v_pagesize else 2147483647 end;
    v_offset int := greatest(coalesce(v_pageno, 1) - 1, 0) * (case when coalesce(v_pagesize, 0) > 0 then v_pagesize else 0 end);
begin
    open v_cursor for execute format(
        'select wardid as "WardId", wardnumber as "WardNumber", wardname as "WardName", ulbid as "ULBid",
                ulbname as "ULBName", lms35_statustype(status) as "Status", reviewstatus as "ReviewStatus",
                status as "WardMasterStatus", lms35_requesttype(reviewstatus) as "RequestType",
                createdname as "CreatedName", createdby as "Createdby", sortdate as "sortdate"
           from lms35_wardrows($1, $2, $3, $4, $5, $6, $7, $8, $9)
          order by %s, wardid desc limit $10 offset $11',
        lms35_orderby(v_sortorder, array['wardnumber', 'wardname', 'ulbname', 'status', 'reviewstatus', 'sortdate', 'createdname'],
                      'sortdate desc'))
        using v_userid, v_wardid, v_wardnumber, v_wardname, v_ulb, v_status, v_requesttype, v_createdby, v_createddate,
              v_size, v_offset;
    open v_cursor1 for
        select count(*) as "count"
          from lms35_wardrows(v_userid, v_wardid, v_wardnumber, v_wardname, v_ulb, v_status, v_requesttype, v_createdby, v_createddate);
end $$;

-- Every ward that the filters match, for the export.
create or replace function getwardmasterforexport(
    v_userid int, v_wardid int, v_wardnumber text, v_wardname text, v_ulb text, v_status text,
    v_requesttype text, v_createdby text, v_createddate timestamp, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select wardid as "WardId", wardnumber as "WardNumber", wardname as "WardName", ulbid as "ULB",
               ulbname as "ULBName", lms35_statustype(status) as "Status", reviewstatus as "ReviewStatus",
               lms35_requesttype(reviewstatus) as "RequestType", createdname as "CreatedName",
               createdby as "Createdby", sortdate as "sortdate"
          from lms35_wardrows(v_userid, v_wardid, v_wardnumber, v_wardname, v_ulb, v_status, v_requesttype,
                              v_createdby, v_createddate)
         order by sortdate desc, wardid desc;
end $$;

-- Who made the ward and when; then who changed it last and when.
create or replace function getcreatednupateddateofwardmaster(v_wardid int, v_cursor inout refcursor, v_cursor1 inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select u.firstname as "FirstName", u.lastname as "LastName", w.createddate as "CreatedDate"
          from wardmaster w join usermaster u on u.userid = w.createdby
         where w.wardid = v_wardid;
    open v_cursor1 for
        select u.firstname as "FirstName", u.lastname as "LastName", w.updateddate as "UpdatedDate"
          from wardmaster w join usermaster u on u.userid = w.updatedby
         where w.wardid = v_wardid and w.updateddate is not null;
end $$;

-- A ward as its waiting edit would make it, or as it stands when no edit waits.
create or replace function geteditedwardbyid(v_wardid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select w.wardid as "WardId", coalesce(e.wardnumber, w.wardnumber) as "WardNumber",
               coalesce(e.wardname, w.wardname) as "WardName", coalesce(e.ulbid, w.ulbid) as "ULBId",
               m.ulbname as "ULBName", w.childulbid as "CHILDULBID", w.createdby as "CreatedBy",
               w.status as "WardMasterStatus", w.reviewstatus as "ReviewStatus"
          from wardmaster w
          left join wardmasteredit e on e.wardid = w.wardid
          join ulbmaster m on m.id = coalesce(e.ulbid, w.ulbid)
         where w.wardid = v_wardid and w.isdelete = 0;
end $$;

-- Deletes a ward at once, or asks the checker (review 7); answers the message.
create or replace function deleteward(v_wardid int, v_loggedinuserid int, v_reviewstatus int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_msg text;
begin
    if not exists (select 1 from wardmaster where wardid = v_wardid and isdelete = 0) then
        v_msg := 'Ward not found';
    elsif v_reviewstatus = 7 then
        update wardmaster set reviewstatus = 7, updatedby = v_loggedinuserid, updateddate = localtimestamp
         where wardid = v_wardid;
        v_msg := 'Ward delete request has been sent to checker for review';
    else
        update wardmaster set isdelete = 1, status = 0, reviewstatus = 8, updatedby = v_loggedinuserid,
                              updateddate = localtimestamp
         where wardid = v_wardid;
        delete from wardmasteredit where wardid = v_wardid;
        v_msg := 'Ward deleted successfully';
    end if;
    open v_cursor for select v_msg as "Message";
end $$;

-- ---------------------------------------------------------------------------------------------
-- Talathis (village accountants), kept by the user who makes them
-- ---------------------------------------------------------------------------------------------
-- password: as the code hands it over (GetUserForTalathi compares it with clsEncr.Encrypt of the
-- typed password, so the form sends the stored form).
create table if not exists talathimaster (
    talathiid     serial primary key,
    name          varchar(200) not null,
    mobilenumber  varchar(20),
    email         varchar(200),
    password      text,
    city          varchar(100),
    urlcode       varchar(100),
    talathistatus varchar(50),
    status        int not null default 2,
    reviewstatus  int not null default 1,
    isdelete      int not null default 0,
    userid        int,          -- the user the talathi works for (the maker)
    createdby     int,
    createddate   timestamp not null default localtimestamp,
    updatedby     int,
    updateddate   timestamp
);
create index if not exists talathimaster_email_idx on talathimaster (lower(email));

-- The changed values of a talathi while an edit waits for the checker.
create table if not exists talathimasteredit (
    talathiid     int primary key references talathimaster (talathiid),
    name          varchar(200),
    mobilenumber  varchar(20),
    email         varchar(200),
    password      text,
    city          varchar(100),
    urlcode       varchar(100),
    talathistatus varchar(50),
    createdby     int,
    createddate   timestamp not null default localtimestamp
);

-- Saves a talathi (maker and checker as for ULBs); answers the row as saved.
create or replace function insertupdatetalathimaster(
    v_talathiid text, v_name text, v_mobilenumber text, v_email text, v_password text, v_city text,
    v_urlcode text, v_talathistatus text, v_status int, v_reviewstatus int, v_isdelete text, v_userid int,
    v_updtedby text, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_id int := coalesce(lms_int(v_talathiid), 0);
    v_st int := coalesce(v_status, 2);
    v_review int := coalesce(nullif(v_reviewstatus, 0), 1);
begin
    if v_id = 0 then
        if btrim(coalesce(v_name, '')) = '' then
            raise exception 'Talathi name is required';
        end if;
        insert into talathimaster (name, mobilenumber, email, password, city, urlcode, talathistatus, status,
                                   reviewstatus, isdelete, userid, createdby)
        values (btrim(v_name), v_mobilenumber, v_email, v_password, v_city, v_urlcode, v_talathistatus, v_st,
                v_review, coalesce(lms_int(v_isdelete), 0), v_userid, v_userid)
        returning talathiid into v_id;
    elsif v_review = 4 then
        insert into talathimasteredit (talathiid, name, mobilenumber, email, password, city, urlcode, talathistatus, createdby)
        values (v_id, btrim(v_name), v_mobilenumber, v_email, v_password, v_city, v_urlcode, v_talathistatus, v_userid)
        on conflict (talathiid) do update set name = excluded.name, mobilenumber = excluded.mobilenumber,
               email = excluded.email, password = excluded.password, city = excluded.city, urlcode = excluded.urlcode,
               talathistatus = excluded.talathistatus, createdby = excluded.createdby, createddate = localtimestamp;
        update talathimaster set reviewstatus = 4, updatedby = lms_int(v_updtedby), updateddate = localtimestamp
         where talathiid = v_id;
    elsif v_review = 5 then
        update talathimaster t set name = e.name, mobilenumber = e.mobilenumber, email = e.email,
               password = e.password, city = e.city, urlcode = e.urlcode, talathistatus = e.talathistatus
          from talathimasteredit e where e.talathiid = t.talathiid and t.talathiid = v_id;
        delete from talathimasteredit where talathiid = v_id;
        update talathimaster set status = v_st, reviewstatus = 5, updatedby = lms_int(v_updtedby),
                                 updateddate = localtimestamp
         where talathiid = v_id;
    else
        if v_review = 6 then
            delete from talathimasteredit where talathiid = v_id;
        end if;
        update talathimaster set status = case when v_review = 7 then status else v_st end, reviewstatus = v_review,
               isdelete = case when v_review = 8 then 1 else coalesce(lms_int(v_isdelete), isdelete) end,
               updatedby = lms_int(v_updtedby), updateddate = localtimestamp
         where talathiid = v_id;
    end if;
    open v_cursor for select talathiid as "Talathiid", name as "Name", status as "Status", reviewstatus as "Reviewstatus"
                        from talathimaster where talathiid = v_id;
end $$;

-- The columns every talathi cursor gives.
create or replace function lms35_talathirows(p_userid int)
returns table (talathiid int, name varchar, mobilenumber varchar, email varchar, password text, city varchar,
               urlcode varchar, talathistatus varchar, createddate timestamp, updateddate timestamp, createdby int,
               status int, reviewstatus int, createdname text, sortdate timestamp)
language sql stable as $$
    -- createdname: the maker's user name (the code shows it as it comes)
    select t.talathiid, t.name, t.mobilenumber, t.email, t.password, t.city, t.urlcode, t.talathistatus,
           t.createddate, t.updateddate, t.createdby, t.status, t.reviewstatus,
           (select u.username::text from usermaster u where u.userid = t.createdby),
           coalesce(t.updateddate, t.createddate)
      from talathimaster t
     where t.isdelete = 0
       and (p_userid is null or t.userid = p_userid
            or not exists (select 1 from usermaster u where u.userid = p_userid
                            and (coalesce(u.ulbid, 0) <> 0 or coalesce(u.ulbids, '') <> '')))
$$;

-- The talathis of the user (a user bound to no ULB sees all).
create or replace function gettalathidata(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select talathiid as "Talathiid", name as "Name", mobilenumber as "MobileNumber", email as "Email",
               password as "Password", city as "City", urlcode as "UrlCode", talathistatus as "TalathiStatus",
               createddate as "createddate", updateddate as "updateddate", createdby as "createdby",
               status as "Status", reviewstatus as "Reviewstatus"
          from lms35_talathirows(v_userid)
         order by sortdate desc, talathiid desc;
end $$;

-- One page of the user's talathis with the grid's filters; then the count.
create or replace function gettalathidatabysorting(
    v_userid int, v_talathiid int, v_pageno int, v_pagesize int, v_name text, v_mobilenumber text, v_email text,
    v_city text, v_urlcode text, v_talathistatus text, v_status text, v_requesttype text, v_createdby text,
    v_createddate timestamp, v_sortorder text, v_cursor inout refcursor, v_cursor1 inout refcursor)
language plpgsql as $$
declare
    v_size int := case when coalesce(v_pagesize, 0) > 0 then v_pagesize else 2147483647 end;
    v_offset int := greatest(coalesce(v_pageno, 1) - 1, 0) * (case when coalesce(v_pagesize, 0) > 0 then v_pagesize else 0 end);
    v_where text := '(coalesce($2, 0) = 0 or talathiid = $2)
        and (coalesce($3, '''') = '''' or name ilike ''%'' || $3 || ''%'')
        and (coalesce($4, '''') = '''' or mobilenumber like ''%'' || $4 || ''%'')
        and (coalesce($5, '''') = '''' or email ilike ''%'' || $5 || ''%'')
        and (coalesce($6, '''') = '''' or city ilike ''%'' || $6 || ''%'')
        and (coalesce($7, '''') = '''' or urlcode ilike ''%'' || $7 || ''%'')
        and (coalesce($8, '''') = '''' or talathistatus ilike $8)
        and (coalesce($9, '''') = '''' or status::text = $9 or lms35_statustype(status) ilike $9)
        and (coalesce($10, '''') = '''' or reviewstatus::text = $10)
        and (coalesce($11, '''') = '''' or createdby::text = $11 or createdname = $11)
        and ($12 is null or createddate::date = $12::date)';
begin
    open v_cursor for execute format(
        'select talathiid as "Talathiid", name as "Name", mobilenumber as "MobileNumber", email as "Email",
                password as "Password", city as "City", urlcode as "UrlCode", talathistatus as "TalathiStatus",
                createddate as "createddate", createdby as "createdby", status as "Status",
                reviewstatus as "reviewstatus", lms35_requesttype(reviewstatus) as "requesttype",
                createdname as "createdname"
           from lms35_talathirows($1) where %s
          order by %s, talathiid desc limit $13 offset $14',
        v_where,
        lms35_orderby(v_sortorder, array['name', 'mobilenumber', 'email', 'city', 'urlcode', 'talathistatus', 'status',
                                         'reviewstatus', 'createddate'], 'sortdate desc'))
        using v_userid, v_talathiid, v_name, v_mobilenumber, v_email, v_city, v_urlcode, v_talathistatus, v_status,
              v_requesttype, v_createdby, v_createddate, v_size, v_offset;
    open v_cursor1 for execute 'select count(*) as "count" from lms35_talathirows($1) where ' || v_where
        using v_userid, v_talathiid, v_name, v_mobilenumber, v_email, v_city, v_urlcode, v_talathistatus, v_status,
              v_requesttype, v_createdby, v_createddate;
end $$;

-- One talathi as it stands.
create or replace function gettalathidatabyid(v_talathid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select talathiid as "Talathiid", name as "Name", mobilenumber as "MobileNumber", email as "Email",
               password as "Password", city as "City", urlcode as "UrlCode", talathistatus as "TalathiStatus",
               createddate as "createddate", updateddate as "updateddate", createdby as "createdby",
               status as "Status", reviewstatus as "Reviewstatus"
          from talathimaster where talathiid = v_talathid and isdelete = 0;
end $$;

-- One talathi as its waiting edit would make it, or as it stands when no edit waits.
create or replace function geteditedtalathimasterbyid(v_talathid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select t.talathiid as "Talathiid", coalesce(e.name, t.name) as "Name",
               coalesce(e.mobilenumber, t.mobilenumber) as "MobileNumber", coalesce(e.email, t.email) as "Email",
               coalesce(e.password, t.password) as "Password", coalesce(e.city, t.city) as "City",
               coalesce(e.urlcode, t.urlcode) as "UrlCode", coalesce(e.talathistatus, t.talathistatus) as "TalathiStatus",
               t.createddate as "createddate", coalesce(e.createddate, t.updateddate) as "updateddate",
               t.createdby as "createdby", t.status as "Status", t.reviewstatus as "Reviewstatus"
          from talathimaster t left join talathimasteredit e on e.talathiid = t.talathiid
         where t.talathiid = v_talathid and t.isdelete = 0;
end $$;

-- The user an active talathi works for, found by his e-mail and (stored form of) password.
create or replace function getuserfortalathi(v_email text, v_password text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select t.userid as "userid"
          from talathimaster t
         where lower(t.email) = lower(btrim(v_email)) and t.password = v_password
           and t.isdelete = 0 and t.status = 1
         order by t.talathiid desc
         limit 1;
end $$;

-- Deletes a talathi; answers the message (the code reads the first column).
create or replace function deletetalathi(v_talathiid int, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    update talathimaster set isdelete = 1, status = 0, reviewstatus = 8, updatedby = v_userid,
                             updateddate = localtimestamp
     where talathiid = v_talathiid and isdelete = 0;
    open v_cursor for
        select case when found then 'Talathi deleted successfully' else 'Talathi not found' end as "Message";
end $$;

-- ---------------------------------------------------------------------------------------------
-- ULB fund management: limits under sanctions, their changes and approval; allocations
-- ---------------------------------------------------------------------------------------------
-- The limits the user sees, each as its waiting change would make it (EDITEDLimitId set) or as it
-- stands, with the grid's filters.
create or replace function lms35_fundrows(
    p_userid int, p_createdby text, p_createddate timestamp, p_requesttype text, p_status text, p_sanctionamount text)
returns table (editedlimitid int, ulblimitdetailid int, sanctionid int, sanctionamt numeric, ulbid int, ulbname varchar,
               allocatedlimit numeric, balancelimit numeric, ulbaandoelimit numeric, ulbieclimit numeric,
               reviewstatus int, status int, requesttype text, sortdate timestamp, firstname text, createdby int,
               isusermapped int)
language sql stable as $$
    select e.editedlimitid, l.id, l.sanctionid, coalesce(e.sanctionamount, l.sanctionamount), l.ulbid, m.ulbname,
           coalesce(e.allocatedlimit, l.allocatedlimit), coalesce(e.balancelimit, l.balancelimit),
           coalesce(e.ulbaandoelimit, l.ulbaandoelimit), coalesce(e.ulbieclimit, l.ulbieclimit),
           coalesce(e.reviewstatus, l.reviewstatus), coalesce(e.status, l.status),
           lms35_requesttype(coalesce(e.reviewstatus, l.reviewstatus)),
           coalesce(e.createddate, l.updateddate, l.createddate),
           (select u.username::text from usermaster u where u.userid = coalesce(e.createdby, l.createdby)),
           coalesce(e.createdby, l.createdby),
           case when exists (select 1 from usermaster u where u.userid = p_userid
                              and (u.ulbid = l.ulbid or l.ulbid::text = any (string_to_array(regexp_replace(coalesce(u.ulbids, ''), '\s', '', 'g'), ','))))
                then 1 else 0 end
      from ulblimitdetail l
      join ulbmaster m on m.id = l.ulbid
      left join ulblimitdetailedit e on e.ulblimitdetailid = l.id
     where l.isdelete = 0 and m.isdelete = 0
       and l.ulbid in (select lms35_userulbs(p_userid))
       and (coalesce(p_createdby, '') = '' or coalesce(e.createdby, l.createdby)::text = p_createdby)
       and (p_createddate is null or coalesce(e.createddate, l.createddate)::date = p_createddate::date)
       and (coalesce(p_requesttype, '') = '' or coalesce(e.reviewstatus, l.reviewstatus)::text = p_requesttype)
       and (coalesce(p_status, '') = '' or coalesce(e.status, l.status)::text = p_status)
       and (coalesce(p_sanctionamount, '') = '' or coalesce(e.sanctionamount, l.sanctionamount) = lms35_num(p_sanctionamount))
$$;

-- One page of the fund limits (v_Id, the user's role mapping, does not narrow them); then the count.
create or replace function getfundmanagementmaster(
    v_userid int, v_id int, v_pageno int, v_pagesize int, v_createdby text, v_createddate timestamp,
    v_requesttype text, v_status text, v_sactionamount text, v_sortorder text,
    v_cursor inout refcursor, v_cursor1 inout refcursor)
language plpgsql as $$
declare
    v_size int := case when coalesce(v_pagesize, 0) > 0 then v_pagesize else 2147483647 end;
    v_offset int := greatest(coalesce(v_pageno, 1) - 1, 0) * (case when coalesce(v_pagesize, 0) > 0 then v_pagesize else 0 end);
begin
    open v_cursor for execute format(
        'select editedlimitid as "EDITEDLimitId", ulblimitdetailid as "ULBLimitDetailID", sanctionid as "SANCTIONID",
                sanctionamt as "SANCTIONAMT", ulbid as "ulbid", ulbname as "ULBName", allocatedlimit as "ALLOCATEDLIMIT",
                balancelimit as "BALANCELIMIT", ulbaandoelimit as "ULBAANDOELimit", ulbieclimit as "ULBIECLimit",
                reviewstatus as "ReviewStatus", status as "Status", requesttype as "RequestType", sortdate as "sortdate",
                firstname as "Firstname", createdby as "CreatedBy", isusermapped as "IsUserMapped"
           from lms35_fundrows($1, $2, $3, $4, $5, $6)
          order by %s, ulblimitdetailid desc limit $7 offset $8',
        lms35_orderby(v_sortorder, array['ulbname', 'sanctionamt', 'allocatedlimit', 'balancelimit', 'reviewstatus',
                                         'status', 'sortdate'], 'sortdate desc'))
        using v_userid, v_createdby, v_createddate, v_requesttype, v_status, v_sactionamount, v_size, v_offset;
    open v_cursor1 for
        select count(*) as "count"
          from lms35_fundrows(v_userid, v_createdby, v_createddate, v_requesttype, v_status, v_sactionamount);
end $$;

-- The checker's answer on a limit: an approved change (review 2 or 5) becomes the limit, a
-- rejected one (3 or 6) is dropped; a new limit (v_EDITEDLIMITID 0) of the ULB is approved or
-- rejected itself. Answers the limit as it now stands.
create or replace function ulbfundauthorize(
    v_editedlimitid int, v_sanctionamount text, v_allocatedlimit text, v_balancelimit text, v_ulbaandoelimit text,
    v_ulbieclimit text, v_ulbaccountid text, v_status text, v_reviewstatus text, v_loggedinuser int,
    v_createdby text, v_updtedby text, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_review int := lms_int(v_reviewstatus);
    v_st int := coalesce(lms_int(v_status), case when v_review in (3, 8) then 0 else 1 end);
    v_limit int;
begin
    if coalesce(v_editedlimitid, 0) <> 0 then
        select ulblimitdetailid into v_limit from ulblimitdetailedit where editedlimitid = v_editedlimitid;
        if v_limit is null then
            raise exception 'Changed limit % not found', v_editedlimitid;
        end if;
        if v_review in (2, 5) then
            update ulblimitdetail set
                   sanctionamount = coalesce(lms35_num(v_sanctionamount), sanctionamount),
                   allocatedlimit = coalesce(lms35_num(v_allocatedlimit), allocatedlimit),
                   balancelimit = coalesce(lms35_num(v_balancelimit), balancelimit),
                   ulbaandoelimit = coalesce(lms35_num(v_ulbaandoelimit), ulbaandoelimit),
                   ulbieclimit = coalesce(lms35_num(v_ulbieclimit), ulbieclimit)
             where id = v_limit;
        end if;
        delete from ulblimitdetailedit where editedlimitid = v_editedlimitid;
    else
        select id into v_limit from ulblimitdetail
         where ulbid = lms_int(v_ulbaccountid) and isdelete = 0 and reviewstatus in (1, 4, 7)
         order by id desc limit 1;
        if v_limit is null then
            raise exception 'No limit of ULB % waits for approval', v_ulbaccountid;
        end if;
        if v_review in (2, 5) then
            update ulblimitdetail set
                   sanctionamount = coalesce(lms35_num(v_sanctionamount), sanctionamount),
                   allocatedlimit = coalesce(lms35_num(v_allocatedlimit), allocatedlimit),
                   balancelimit = coalesce(lms35_num(v_balancelimit), balancelimit),
                   ulbaandoelimit = coalesce(lms35_num(v_ulbaandoelimit), ulbaandoelimit),
                   ulbieclimit = coalesce(lms35_num(v_ulbieclimit), ulbieclimit)
             where id = v_limit;
        end if;
    end if;
    update ulblimitdetail set status = v_st, reviewstatus = coalesce(v_review, reviewstatus),
           isdelete = case when v_review = 8 then 1 else isdelete end,
           updatedby = coalesce(v_loggedinuser, lms_int(v_updtedby)), updateddate = localtimestamp
     where id = v_limit;
    -- The approved limit releases the ULB's funds of its year, once: the allocation with its A&OE,
    -- IEC and project parts (the rest), all outstanding.
    if v_review in (2, 5) then
        insert into ulbfundallocation (ulbid, ulblimitdetailid, financialyear, amount, anoeamount, iecamount, projectamount,
                                       outstandingamount, anoeoutstanding, iecoutstanding, projectoutstanding, createdby)
        select ulbid, id, financialyear, allocatedlimit, ulbaandoelimit, ulbieclimit, allocatedlimit - ulbaandoelimit - ulbieclimit,
               allocatedlimit, ulbaandoelimit, ulbieclimit, allocatedlimit - ulbaandoelimit - ulbieclimit, coalesce(v_loggedinuser, lms_int(v_updtedby))
          from ulblimitdetail l
         where id = v_limit and financialyear is not null
           and not exists (select 1 from ulbfundallocation a where a.ulblimitdetailid = l.id);
    end if;
    open v_cursor for
        select id as "ULBLimitDetailID", status as "Status", reviewstatus as "ReviewStatus",
               allocatedlimit as "ALLOCATEDLIMIT", balancelimit as "BALANCELIMIT"
          from ulblimitdetail where id = v_limit;
end $$;

-- Per ULB and financial year: the approved limit (sanction) and its parts, what was allocated of
-- it, what was used and what is left. v_Id narrows it to one ULB.
create or replace function lms35_allocationrows(p_userid int, p_ulb text, p_fy text)
returns table (id int, ulbid int, ulbname varchar, financialyear varchar, sanction numeric, anoelimit numeric,
               ieclimit numeric, projectlimit numeric, allocated numeric, allocatedanoe numeric, allocatediec numeric,
               allocatedproject numeric, outstanding numeric, anoeoutstanding numeric, iecoutstanding numeric,
               projectoutstanding numeric)
language sql stable as $$
    with lim as (
        select l.ulbid, l.financialyear, min(l.id) as id, sum(l.allocatedlimit) as sanction,
               sum(l.ulbaandoelimit) as anoe, sum(l.ulbieclimit) as iec
          from ulblimitdetail l
         where l.isdelete = 0 and l.status = 1
         group by l.ulbid, l.financialyear),
    alloc as (
        select a.ulbid, a.financialyear, sum(a.amount) as amount, sum(a.anoeamount) as anoe, sum(a.iecamount) as iec,
               sum(a.projectamount) as project, sum(a.outstandingamount) as outstanding,
               sum(a.anoeoutstanding) as anoeout, sum(a.iecoutstanding) as iecout, sum(a.projectoutstanding) as projectout
          from ulbfundallocation a
         group by a.ulbid, a.financialyear)
    select l.id, l.ulbid, m.ulbname, l.financialyear, l.sanction, l.anoe, l.iec, l.sanction - l.anoe - l.iec,
           coalesce(a.amount, 0), coalesce(a.anoe, 0), coalesce(a.iec, 0), coalesce(a.project, 0),
           coalesce(a.outstanding, 0), coalesce(a.anoeout, 0), coalesce(a.iecout, 0), coalesce(a.projectout, 0)
      from lim l
      join ulbmaster m on m.id = l.ulbid and m.isdelete = 0
      left join alloc a on a.ulbid = l.ulbid and a.financialyear is not distinct from l.financialyear
     where l.ulbid in (select lms35_userulbs(p_userid))
       and (coalesce(p_ulb, '') = '' or l.ulbid = lms_int(p_ulb))
       and (coalesce(p_fy, '') = '' or l.financialyear = p_fy)
$$;

create or replace function getulbfundallocation(
    v_userid int, v_id text, v_financialyear text, v_pageno int, v_pagesize int, v_sortorder text,
    v_cursor inout refcursor, v_cursor1 inout refcursor)
language plpgsql as $$
declare
    v_size int := case when coalesce(v_pagesize, 0) > 0 then v_pagesize else 2147483647 end;
    v_offset int := greatest(coalesce(v_pageno, 1) - 1, 0) * (case when coalesce(v_pagesize, 0) > 0 then v_pagesize else 0 end);
begin
    open v_cursor for execute format(
        'select id as "Id", ulbid as "UlbId", ulbname as "ulbname", financialyear as "FinancialYear",
                sanction - allocated as "FundToBeReceived", allocated as "AllocatedFund",
                allocated - outstanding as "UtilizedAmount", outstanding as "AvailableAmount",
                sanction as "SanctionBudget",
                ieclimit as "ULBIECAmount", allocatediec - iecoutstanding as "UtilizedIECAmount",
                ieclimit - (allocatediec - iecoutstanding) as "UnutilizedIECAmount",
                anoelimit as "ULBANOEAmount", allocatedanoe - anoeoutstanding as "UtilizedANOEAmount",
                anoelimit - (allocatedanoe - anoeoutstanding) as "UnutilizedANOEAmount",
                allocatediec as "AllocatedIEC", allocatedanoe as "AllocatedANOE",
                anoeoutstanding as "FundAOEAvailableAmount", iecoutstanding as "FundIECAvailabeAmount",
                projectoutstanding as "FundProjectAvailableAmount",
                projectlimit - (allocatedproject - projectoutstanding) as "ProjectAvailableAmount",
                allocatedproject as "ProjectFundAmount", allocatedproject - projectoutstanding as "ProjectUtilizedAmount",
                projectlimit as "ProjectSanctionedAmount", sanction - (allocated - outstanding) as "AllocateFundUnutilized"
           from lms35_allocationrows($1, $2, $3)
          order by %s, ulbname, financialyear limit $4 offset $5',
        lms35_orderby(v_sortorder, array['ulbname', 'financialyear', 'sanction', 'allocated', 'outstanding'],
                      'financialyear desc'))
        using v_userid, v_id, v_financialyear, v_size, v_offset;
    open v_cursor1 for select count(*) as "count" from lms35_allocationrows(v_userid, v_id, v_financialyear);
end $$;

-- The allocations of one ULB in a financial year (every year when v_fy is empty), oldest first.
create or replace function getallocatedfunddetails(v_id int, v_fy text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select a.id as "Id", to_char(a.allocateddate, 'DD-MM-YYYY') as "AllocatedBudgetDate",
               a.amount as "AllocatedBudgetAmount", a.projectamount as "ULBPROJECTAMOUNT",
               a.outstandingamount as "OUTSTANDINGAMT", a.anoeamount as "ULBANOEAmount",
               a.anoeoutstanding as "AEOOUTSTANDINGAMT", a.iecamount as "ULBIECAmount",
               a.iecoutstanding as "IECOUTSTANDINGAMT"
          from ulbfundallocation a
         where a.ulbid = v_id and (coalesce(v_fy, '') = '' or a.financialyear = v_fy)
         order by a.allocateddate, a.id;
end $$;

-- ---------------------------------------------------------------------------------------------
-- States and districts of the ULB form (the LGD codes of the customers area)
-- ---------------------------------------------------------------------------------------------
-- The states: those of the user's ULBs when he is bound to ULBs, else every one.
create or replace function getactivestatemaster(p_userid int, p_cursor inout refcursor)
language plpgsql as $$
declare
    v_bound boolean := exists (select 1 from usermaster where userid = p_userid
                                  and (coalesce(ulbid, 0) <> 0 or coalesce(ulbids, '') <> ''));
begin
    open p_cursor for
        select s.statelgdcodeid as "STATELGDCODEID", s.statename as "STATENAME"
          from lgdstatecode s
         where not v_bound
            or s.statelgdcodeid in (select m.stateid from ulbmaster m where m.id in (select lms35_userulbs(p_userid)))
         order by s.statename;
end $$;

-- The districts: those of the user's ULBs when he is bound to ULBs, else every one.
create or replace function getactivedistrictmaster(p_userid int, p_cursor inout refcursor)
language plpgsql as $$
declare
    v_bound boolean := exists (select 1 from usermaster where userid = p_userid
                                  and (coalesce(ulbid, 0) <> 0 or coalesce(ulbids, '') <> ''));
begin
    open p_cursor for
        select d.districtlgdcodeid as "DISTRICTLGDCODEID", d.districtname as "DISTRICTNAME",
               d.districtlgdcode as "DISTRICTLGDCODE", d.statelgdcode as "STATELGDCODE"
          from lgddistrictcode d
         where not v_bound
            or d.districtlgdcodeid in (select m.districtid from ulbmaster m where m.id in (select lms35_userulbs(p_userid)))
         order by d.districtname;
end $$;

-- The districts of a state, chosen by its id in the state list (STATELGDCODEID).
create or replace function get_districts_by_state(p_stateid int, p_result inout refcursor)
language plpgsql as $$
begin
    open p_result for
        select d.districtlgdcodeid as "DISTRICTLGDCODEID", d.districtname as "DISTRICTNAME",
               d.districtlgdcode as "DISTRICTLGDCODE", d.statelgdcode as "STATELGDCODE"
          from lgddistrictcode d join lgdstatecode s on s.statelgdcode = d.statelgdcode
         where s.statelgdcodeid = p_stateid
         order by d.districtname;
end $$;
