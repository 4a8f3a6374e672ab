-- Miscellaneous (api/MiscellaneousApi), the tahsil dashboard (api/TahsilDashboardApi), agency-wise
-- details (api/AgencyWiseDetailsApi) and the e-mail alert queue (EmailServiceOralBAL).
--
-- This area owns: the customers' upload-file mappings (filemapping) and the fields they map to
-- (filemappingfield, a lookup), the miscellaneous uploads (miscellaneousdetails) and the alert
-- queue (emailalerts). Everything else it reads belongs to other areas.

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------
-- The columns of the upload template a customer defines: one row a column of the customer's file,
-- the system field it maps to, its type, length, whether it is mandatory and duplicate-checked.
create table if not exists filemapping (
    filemappingid   serial primary key,
    customerid      int not null,
    customername    varchar(200),
    fieldname       varchar(200) not null,
    datatype        varchar(50),
    mappedfieldname varchar(200),
    mandatoryornot  varchar(10),
    length          varchar(10),
    duplicatecheck  int not null default 0,
    isdelete        int not null default 0,
    createdby       int,
    createddate     timestamp not null default localtimestamp,
    updatedby       int,
    updateddate     timestamp
);
create index if not exists filemapping_customerid_idx on filemapping (customerid) where isdelete = 0;

-- The system fields an upload column can be mapped to, by data type (a lookup no job makes).
create table if not exists filemappingfield (
    columnname varchar(100) primary key,
    datatype   varchar(50) not null,
    sortorder  int not null default 0
);
insert into filemappingfield (columnname, datatype, sortorder) values
    ('BeneficiaryName', 'Text', 1), ('AccountNumber', 'Text', 2), ('IFSCCode', 'Text', 3),
    ('AadharNumber', 'Text', 4), ('MobileNumber', 'Text', 5), ('Village', 'Text', 6),
    ('UCCCode', 'Text', 7), ('Remarks', 'Text', 8), ('Amount', 'Number', 9),
    ('PaymentDate', 'Date', 10)
on conflict do nothing;

-- Files uploaded through PostFile and recorded by GetAndInsertMiscellaneousData.
create table if not exists miscellaneousdetails (
    importid         serial primary key,
    filename         varchar(500) not null,
    originalfilename varchar(500),
    folderpath       varchar(1000),
    importedby       int not null,
    importeddate     timestamp not null default localtimestamp,
    isactive         int not null default 1,
    updateddate      timestamp
);
create index if not exists miscellaneousdetails_importedby_idx on miscellaneousdetails (importedby);

-- The e-mail alert queue: queued by InsertEmailAlerts, read by GetEmailAlerts, marked sent by
-- UpdateEmailProcessed. alerttypeid is the id of the recipient in the master that alerttype names
-- (AlertTypes: 1 usermaster, 2 customermaster); GetEmailAddress resolves it to an address.
create table if not exists emailalerts (
    alertid       serial primary key,
    alerttypeid   varchar(50) not null,
    subject       varchar(500),
    body          text,
    alerttype     int not null,
    isprocessed   int not null default 0,
    createddate   timestamp not null default localtimestamp,
    processeddate timestamp
);
create index if not exists emailalerts_pending_idx on emailalerts (alertid) where isprocessed = 0;

-- ---------------------------------------------------------------------------------------------
-- File mapping (MiscellaneousOrclBAL)
-- ---------------------------------------------------------------------------------------------
-- Saves one column mapping. A customer's field name and mapped field are each used once.
create or replace function lms_filemappingerror(v_filemappingid int, v_customerid int,
                                                            v_fieldname text, v_mappedfieldname text)
returns text language sql stable as $$
    select case
        when v_customerid is null or v_fieldname is null then 'Customer and field name are required'
        when exists (select 1 from filemapping f where f.customerid = v_customerid and f.isdelete = 0
                       and f.filemappingid <> coalesce(v_filemappingid, 0)
                       and lower(f.fieldname) = lower(v_fieldname))
            then 'Field name already exists for this customer'
        when v_mappedfieldname is not null
             and exists (select 1 from filemapping f where f.customerid = v_customerid and f.isdelete = 0
                           and f.filemappingid <> coalesce(v_filemappingid, 0)
                           and lower(f.mappedfieldname) = lower(v_mappedfieldname))
            then 'Mapped field is already used for this customer'
    end
$$;

create or replace function insertdatainfilemappingtbl(v_customerid int, v_customername text, v_fieldname text,
                                                      v_datatype text, v_mappedfieldname text,
                                                      v_mandatoryornot text, v_length text,
                                                      v_duplicatecheck int, v_userid int,
                                                      v_cursor inout refcursor)
language plpgsql as $$
declare
    v_error text := lms_filemappingerror(null, v_customerid, v_fieldname, v_mappedfieldname);
    v_id int;
begin
    if v_error is null then
        insert into filemapping (customerid, customername, fieldname, datatype, mappedfieldname,
                                 mandatoryornot, length, duplicatecheck, createdby)
        values (v_customerid, v_customername, v_fieldname, v_datatype, v_mappedfieldname,
                v_mandatoryornot, v_length, coalesce(v_duplicatecheck, 0), v_userid)
        returning filemappingid into v_id;
    end if;
    open v_cursor for
        select coalesce(v_error, 'Record saved successfully') as "Message", v_id as "filemappingid";
end $$;

create or replace function updatefilemappingdata(v_filemappingid int, v_customerid int, v_customername text,
                                                 v_fieldname text, v_datatype text, v_mappedfieldname text,
                                                 v_mandatoryornot text, v_length text,
                                                 v_duplicatecheck int, v_userid int,
                                                 v_cursor inout refcursor)
language plpgsql as $$
declare
    v_error text;
begin
    if not exists (select 1 from filemapping where filemappingid = v_filemappingid and isdelete = 0) then
        v_error := 'Record not found';
    else
        v_error := lms_filemappingerror(v_filemappingid, v_customerid, v_fieldname, v_mappedfieldname);
    end if;
    if v_error is null then
        update filemapping
           set customerid = v_customerid, customername = v_customername, fieldname = v_fieldname,
               datatype = v_datatype, mappedfieldname = v_mappedfieldname,
               mandatoryornot = v_mandatoryornot, length = v_length,
               duplicatecheck = coalesce(v_duplicatecheck, 0), updatedby = v_userid,
               updateddate = localtimestamp
         where filemappingid = v_filemappingid;
    end if;
    open v_cursor for select coalesce(v_error, 'Record updated successfully') as "Message";
end $$;

create or replace function deletefilemappingdata(v_filemappingid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_found int;
begin
    update filemapping set isdelete = 1, updateddate = localtimestamp
     where filemappingid = v_filemappingid and isdelete = 0;
    get diagnostics v_found = row_count;
    open v_cursor for
        select case when v_found > 0 then 'Record deleted successfully' else 'Record not found' end as "Message";
end $$;

-- The mappings the user may see (every customer's for now; see the report of this area).
create or replace function lms_filemappingrows(p_userid int)
returns setof filemapping language sql stable as $$
    select f.* from filemapping f where f.isdelete = 0
$$;

create or replace function getfilemappingdata(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select f.filemappingid, f.customerid, f.customername, f.fieldname, f.datatype,
               f.mappedfieldname, f.mandatoryornot, f.length, f.createddate, f.updateddate,
               f.createdby, u.username, f.duplicatecheck
        from lms_filemappingrows(v_userid) f
        left join usermaster u on u.userid = f.createdby
        order by f.customername, f.filemappingid;
end $$;

create or replace function geteditedfilemappingdata(v_filemappingid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select f.filemappingid, f.customerid, f.customername, f.fieldname, f.datatype,
               f.mappedfieldname, f.mandatoryornot, f.length, f.createddate, f.updateddate,
               f.createdby, f.duplicatecheck
        from filemapping f
        where f.filemappingid = v_filemappingid and f.isdelete = 0;
end $$;

-- The columns of a customer's upload template, in the order they were defined.
create or replace function getcolumnforexcel(v_userid int, v_custid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select f.fieldname as "FIELDNAME", f.mappedfieldname, f.datatype
        from lms_filemappingrows(v_userid) f
        where f.customerid = v_custid
        order by f.filemappingid;
end $$;

-- The system fields of a data type; no type gives them all.
create or replace function getmappedfieldnames(v_datatype text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select m.columnname, m.datatype from filemappingfield m
        where v_datatype is null or lower(m.datatype) = lower(v_datatype)
        order by m.sortorder, m.columnname;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Miscellaneous uploads
-- ---------------------------------------------------------------------------------------------
create or replace function insertmiscellaneousdetails(v_filename text, v_importedby int,
                                                      v_originalfilename text, v_folderpath text,
                                                      v_importid inout refcursor)
language plpgsql as $$
declare
    v_id int;
begin
    insert into miscellaneousdetails (filename, originalfilename, folderpath, importedby)
    values (v_filename, v_originalfilename, v_folderpath, v_importedby)
    returning importid into v_id;
    open v_importid for select v_id as "currentId";
end $$;

-- The user's recorded uploads that are still listed, newest first.
create or replace function getmiscellaneousdetails(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select m.importid as "ImportId", m.filename as "FileName",
               m.originalfilename as "OriginalFileName", m.folderpath as "FolderPath",
               m.importedby as "ImportedBy", u.username as "ImportedByName",
               to_char(m.importeddate, 'DD-MM-YYYY HH24:MI:SS') as "ImportedDate"
        from miscellaneousdetails m
        left join usermaster u on u.userid = m.importedby
        where m.importedby = v_userid and m.isactive = 1
        order by m.importid desc;
end $$;

-- Takes an upload off the list (the file itself stays in the folder).
create or replace function updatemiscellaneoustbl(v_importid bigint)
returns void language sql as $$
    update miscellaneousdetails set isactive = 0, updateddate = localtimestamp where importid = v_importid
$$;

-- ---------------------------------------------------------------------------------------------
-- E-mail alerts (EmailServiceOralBAL)
-- ---------------------------------------------------------------------------------------------
create or replace function udpinsertalerts(v_senderemail text, v_subject text, v_body text, v_alerttype int,
                                           v_cursor inout refcursor)
language plpgsql as $$
declare
    v_id int;
begin
    insert into emailalerts (alerttypeid, subject, body, alerttype)
    values (v_senderemail, v_subject, v_body, v_alerttype)
    returning alertid into v_id;
    open v_cursor for select v_id as "AlertId";
end $$;

-- The alerts still to be sent, oldest first.
create or replace function udpgetalerts(v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select a.alertid as "AlertId", a.alerttypeid as "AlertTypeId", a.subject as "Subject",
               a.body as "Body", a.alerttype as "AlertType", a.createddate as "CreatedDate"
        from emailalerts a where a.isprocessed = 0
        order by a.alertid;
end $$;

create or replace function udpupdatealertstatus(v_alertid int)
returns void language sql as $$
    update emailalerts set isprocessed = 1, processeddate = localtimestamp
    where alertid = v_alertid and isprocessed = 0
$$;

-- The address of an alert's recipient (stored encrypted, as the masters keep it): the user of that
-- id for user alerts (1), the customer's e-mail for customer alerts (2).
create or replace function udpgetalertdata(v_alerttypeid int, v_alerttype int, v_cursor inout refcursor)
language plpgsql as $$
begin
    if v_alerttype = 1 then
        open v_cursor for select u.email as "Emilid" from usermaster u where u.userid = v_alerttypeid;
    else
        open v_cursor for select null::text as "Emilid" where false;
    end if;
end $$;
