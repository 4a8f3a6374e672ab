-- Miscellaneous (api/MiscellaneousApi), the tahsil dashboard (api/TahsilDashboardApi), agency-wise
-- details (api/AgencyWiseDetailsApi) and the e-mail alert queue (EmailServiceOralBAL).
--
-- This area owns: the customers' upload-file mappings (filemapping) and the fields they map to
-- (filemappingfield, a lookup), the miscellaneous uploads (miscellaneousdetails), the rows of file
-- uploads (tblvalidatefileupload) and the alert queue (emailalerts). Everything else it reads
-- belongs to other areas.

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
alter table emailalerts add column if not exists processeddate timestamp;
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

-- Whether the user may see a customer: the customers the user works for (usercustomermapping); a
-- user mapped to none (a bank user) sees every customer.
create or replace function lms_misccustomervisible(p_userid int, p_customerid int) returns boolean
language plpgsql stable as $$
begin
    return not exists (select 1 from usercustomermapping where userid = p_userid)
        or exists (select 1 from usercustomermapping where userid = p_userid and customerid = p_customerid);
end $$;

create or replace function lms_filemappingrows(p_userid int)
returns setof filemapping language sql stable as $$
    select f.* from filemapping f where f.isdelete = 0 and lms_misccustomervisible(p_userid, f.customerid)
$$;

-- The customers a file mapping can be made for: active ones the user may see.
create or replace function getcustomerlistforfilemapping(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select c.custpkid as "CUSTPKID", c.customername as "CUSTOMERNAME" from customermaster c
        where c.isdelete = 0 and c.status = 1 and lms_misccustomervisible(v_userid, c.custpkid)
        order by c.customername;
end $$;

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
        open v_cursor for select c.email as "Emilid" from customermaster c where c.custpkid = v_alerttypeid;
    end if;
end $$;

-- ---------------------------------------------------------------------------------------------
-- File upload (GetAndInsertImportFileData): the uploaded rows and their payment outcome
-- ---------------------------------------------------------------------------------------------
-- An upload is an importdetails row (the uploads' own table) of mastername 'FileUpload' with the
-- customer, scheme and bill it pays for. Its counts and the validation outcome go in columns of
-- its own.
alter table if exists importdetails add column if not exists successcount int;
alter table if exists importdetails add column if not exists failcount int;
alter table if exists importdetails add column if not exists validatedby int;
alter table if exists importdetails add column if not exists validateddate timestamp;

-- The rows of an uploaded file as the loader puts them (tblValidate + module name): the file's
-- columns by place (COLUMN1 ...; the first row holds the header names) and UCCCode. Validation
-- against the customer's file mapping fills status (1 valid, 2 invalid), the error and the mapped
-- values; paymentstatus follows a valid row through execution: Processing (not yet sent),
-- Awaiting (sent, no answer yet), Paid, Failed, Cancelled.
create table if not exists tblvalidatefileupload (
    id              bigserial primary key,
    fileid          int not null,
    column1 text, column2 text, column3 text, column4 text, column5 text, column6 text,
    column7 text, column8 text, column9 text, column10 text, column11 text, column12 text,
    column13 text, column14 text, column15 text, column16 text, column17 text, column18 text,
    column19 text, column20 text,
    ucccode         text,
    status          int not null default 0,
    inserteddate    timestamp not null default localtimestamp,
    isheader        int not null default 0,
    errormessage    text,
    beneficiaryname text,
    accountnumber   text,
    ifsccode        text,
    village         text,
    amount          numeric(18,2),
    paymentstatus   varchar(20),
    executeddate    timestamp,
    utrnumber       varchar(50)
);
create index if not exists tblvalidatefileupload_fileid_idx on tblvalidatefileupload (fileid, id);

-- The value of the place-numbered column n of a row.
create or replace function lms_fileuploadcell(r tblvalidatefileupload, n int) returns text
language sql immutable as $$
    select nullif(trim((array[r.column1, r.column2, r.column3, r.column4, r.column5, r.column6, r.column7,
                              r.column8, r.column9, r.column10, r.column11, r.column12, r.column13,
                              r.column14, r.column15, r.column16, r.column17, r.column18, r.column19,
                              r.column20])[n]), '')
$$;

-- Checks the rows of an upload against its customer's file mapping: the header must carry every
-- mandatory field; a row must fill its mandatory fields, keep to each field's length and type, and
-- not repeat a duplicate-checked value (in this file or an earlier valid row of the customer).
-- A file with an invalid row fails whole unless it is a repaired file (p_repairefile 1), whose
-- valid rows go on alone. Answers one row: the error (blank when the file is accepted).
create or replace function validateuploadfileupload(p_userid int, p_importid int, p_errorfilename text,
                                                    p_repairefile int, p_paymenttype text)
returns refcursor language plpgsql as $$
declare
    c refcursor;
    v_customerid int;
    v_header tblvalidatefileupload;
    v_error text;
    m record;
    r tblvalidatefileupload;
    v_place int;
    v_value text;
    v_rowerror text;
    v_total int := 0;
    v_failed int := 0;
begin
    select customerid into v_customerid from importdetails where importid = p_importid;
    select * into v_header from tblvalidatefileupload where fileid = p_importid order by id limit 1;
    if v_header.id is null then
        v_error := 'The file has no rows';
    elsif not exists (select 1 from filemapping where customerid = v_customerid and isdelete = 0) then
        v_error := 'No file mapping is defined for this customer';
    end if;
    if v_error is null then
        update tblvalidatefileupload set isheader = 1, status = -1 where id = v_header.id;
        -- The place of each mapped field in this file, by its header name.
        create temp table if not exists lms_fileuploadmap (fieldname text, mappedfieldname text, datatype text,
            mandatory int, maxlength int, duplicatecheck int, place int) on commit drop;
        delete from lms_fileuploadmap;
        insert into lms_fileuploadmap
        select f.fieldname, f.mappedfieldname, lower(coalesce(f.datatype, 'text')),
               case when upper(coalesce(f.mandatoryornot, '')) in ('YES', 'Y', '1', 'MANDATORY') then 1 else 0 end,
               case when f.length ~ '^[0-9]+$' then f.length::int end, f.duplicatecheck,
               (select n from generate_series(1, 20) n
                 where lower(lms_fileuploadcell(v_header, n)) = lower(trim(f.fieldname)) limit 1)
        from filemapping f where f.customerid = v_customerid and f.isdelete = 0;
        select string_agg(fieldname, ', ') into v_error from lms_fileuploadmap where mandatory = 1 and place is null;
        if v_error is not null then
            v_error := 'Mandatory column(s) missing in the file: ' || v_error;
        end if;
    end if;
    if v_error is null then
        for r in select * from tblvalidatefileupload where fileid = p_importid and isheader = 0 order by id loop
            v_total := v_total + 1;
            v_rowerror := null;
            for m in select * from lms_fileuploadmap where place is not null loop
                v_value := lms_fileuploadcell(r, m.place);
                if v_value is null then
                    if m.mandatory = 1 then v_rowerror := concat_ws('; ', v_rowerror, m.fieldname || ' is required'); end if;
                    continue;
                end if;
                if m.maxlength is not null and length(v_value) > m.maxlength then
                    v_rowerror := concat_ws('; ', v_rowerror, m.fieldname || ' is longer than ' || m.maxlength);
                end if;
                if m.datatype = 'number' and v_value !~ '^-?[0-9]+(\.[0-9]+)?$' then
                    v_rowerror := concat_ws('; ', v_rowerror, m.fieldname || ' must be a number');
                elsif m.datatype = 'date' and v_value !~ '^[0-9]{1,2}[-/][0-9]{1,2}[-/][0-9]{4}$' then
                    v_rowerror := concat_ws('; ', v_rowerror, m.fieldname || ' must be a date (dd-mm-yyyy)');
                end if;
                if m.duplicatecheck = 1 and exists (
                        select 1 from tblvalidatefileupload o join importdetails i on i.importid = o.fileid
                        where i.customerid = v_customerid and o.isheader = 0 and o.id <> r.id
                          and (o.fileid = p_importid and o.id < r.id or o.fileid <> p_importid and o.paymentstatus is not null)
                          and lms_fileuploadcell(o, m.place) = v_value) then
                    v_rowerror := concat_ws('; ', v_rowerror, m.fieldname || ' ' || v_value || ' is repeated');
                end if;
            end loop;
            update tblvalidatefileupload t
               set status = case when v_rowerror is null then 1 else 2 end, errormessage = v_rowerror,
                   beneficiaryname = lms_fileuploadcell(r, (select place from lms_fileuploadmap where mappedfieldname = 'BeneficiaryName' limit 1)),
                   accountnumber = lms_fileuploadcell(r, (select place from lms_fileuploadmap where mappedfieldname = 'AccountNumber' limit 1)),
                   ifsccode = lms_fileuploadcell(r, (select place from lms_fileuploadmap where mappedfieldname = 'IFSCCode' limit 1)),
                   village = lms_fileuploadcell(r, (select place from lms_fileuploadmap where mappedfieldname = 'Village' limit 1)),
                   amount = case when lms_fileuploadcell(r, (select place from lms_fileuploadmap where mappedfieldname = 'Amount' limit 1)) ~ '^-?[0-9]+(\.[0-9]+)?$'
                                 then lms_fileuploadcell(r, (select place from lms_fileuploadmap where mappedfieldname = 'Amount' limit 1))::numeric end
             where t.id = r.id;
            if v_rowerror is not null then v_failed := v_failed + 1; end if;
        end loop;
        if v_total = 0 then
            v_error := 'The file has no rows';
        elsif v_failed > 0 and coalesce(p_repairefile, 0) <> 1 then
            v_error := v_failed || ' of ' || v_total || ' record(s) are invalid; see the error records';
        end if;
    end if;
    update tblvalidatefileupload set paymentstatus = case when v_error is null and status = 1 then 'Processing' end
     where fileid = p_importid and isheader = 0;
    if v_error is null then
        -- An accepted upload waits for approval (ApproveRejectFile) in the records' workflow.
        perform approverejectworkflow(format('<rows><xmldata><moduleName>FileUpload</moduleName><modulePrimaryKey>%s</modulePrimaryKey>'
            '<userId>%s</userId><aproveReject>I</aproveReject><customerId>%s</customerId></xmldata></rows>',
            p_importid, p_userid, v_customerid));
    end if;
    update importdetails
       set totalcount = v_total, successcount = v_total - v_failed, failcount = v_failed,
           status = case when v_error is null then 'Imported' else 'Failed' end,
           failuredetail = v_error,
           validatedby = p_userid, validateddate = localtimestamp
     where importid = p_importid;
    open c for select coalesce(v_error, '') as "Message";
    return c;
end $$;

-- One page of the user's file uploads, newest first, with the total count. actionuserids carries
-- the approval workflow's users ("A|R:user:stage,...|...|stage|uploader may approve"); uploads
-- here have no workflow configured, so it is blank.
create or replace function udpgetimportfiledatafileupload(p_userid int, p_pageno int, p_pagesize int,
                                                          out p_totalnoofrecords int, out v_cursor refcursor)
language plpgsql as $$
begin
    select count(*) into p_totalnoofrecords from importdetails
     where mastername = 'FileUpload' and importedby = p_userid;
    open v_cursor for
        select i.importid as "importId", i.filename as "fileName", i.originalfilename as "originalFileName",
               i.customerid::text as "customerid", c.customername as "customerName",
               i.schemeid as "schemeId", i.billid as "billId", i.status as "status",
               coalesce(i.totalcount, 0) as "totalRecords", coalesce(i.successcount, 0) as "successRecords",
               coalesce(i.failcount, 0) as "failedRecords", i.failuredetail as "failureDetail",
               to_char(i.importeddate, 'DD-MM-YYYY HH24:MI:SS') as "importedDate",
               u.username as "importedBy", i.importedby::text as "userId", w.workflowstagename as "workflowStageName",
               ''::text as "actionuserids", 0 as "workflowStageNumber", 0 as "canApproveRecord"
        from importdetails i
        left join customermaster c on c.custpkid = i.customerid
        left join usermaster u on u.userid = i.importedby
        left join workflowrecordstatus w on w.modulename = 'FileUpload' and w.moduleprimarykey = i.importid
        where i.mastername = 'FileUpload' and i.importedby = p_userid
        order by i.importid desc
        offset greatest(coalesce(p_pageno, 1) - 1, 0) * coalesce(p_pagesize, 5) limit coalesce(p_pagesize, 5);
end $$;

-- An upload's rows under the file's own header names (text of the header row), with what is asked.
create or replace function lms_fileuploadrows(p_importid int, p_where text, p_extra text) returns refcursor
language plpgsql as $$
declare
    c refcursor;
    h tblvalidatefileupload;
    v_cols text := '';
    v_name text;
begin
    select * into h from tblvalidatefileupload where fileid = p_importid and isheader = 1 limit 1;
    for n in 1..20 loop
        v_name := lms_fileuploadcell(h, n);
        if v_name is not null then
            v_cols := v_cols || format('t.column%s as %I, ', n, v_name);
        end if;
    end loop;
    open c for execute format('select %s t.ucccode as "UCCCode"%s from tblvalidatefileupload t
                               where t.fileid = $1 and t.isheader = 0 and (%s) order by t.id',
                              v_cols, coalesce(', ' || p_extra, ''), p_where)
        using p_importid;
    return c;
end $$;

-- The rows that passed validation, in the mapped (system) fields.
create or replace function getformattedexportinfileupload(p_importid int) returns refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select t.beneficiaryname as "BeneficiaryName", t.accountnumber as "AccountNumber",
               t.ifsccode as "IFSCCode", t.village as "Village", t.amount as "Amount", t.ucccode as "UCCCode"
        from tblvalidatefileupload t
        where t.fileid = p_importid and t.isheader = 0 and t.status = 1
        order by t.id;
    return c;
end $$;

create or replace function getuploaderrorrecordinfileupload(p_importid int) returns refcursor
language sql as $$ select lms_fileuploadrows(p_importid, 't.status = 2', 't.errormessage as "ErrorMessage"') $$;

create or replace function getuploadsuccessrecordinfileupload(p_importid int) returns refcursor
language sql as $$ select lms_fileuploadrows(p_importid, 't.status = 1', null) $$;

create or replace function getexecutionsuccessrecordinfileupload(p_importid int) returns refcursor
language sql as $$
    select lms_fileuploadrows(p_importid, 't.paymentstatus = ''Paid''',
                              't.paymentstatus as "PaymentStatus", t.utrnumber as "UTRNumber", t.executeddate as "ExecutedDate"')
$$;

create or replace function getexecutionerrorrecordinfileupload(p_importid int) returns refcursor
language sql as $$
    select lms_fileuploadrows(p_importid, 't.paymentstatus in (''Failed'', ''Cancelled'')',
                              't.paymentstatus as "PaymentStatus", t.errormessage as "ErrorMessage", t.executeddate as "ExecutedDate"')
$$;

-- Every upload of a file of this original name by this user (user name), newest first.
create or replace function showfileuploadhistory(p_filename text, p_username text) returns refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select i.importid as "ImportId", i.filename as "FileName", i.originalfilename as "OriginalFileName",
               i.status as "Status", coalesce(i.totalcount, 0) as "TotalRecords",
               coalesce(i.successcount, 0) as "SuccessRecords", coalesce(i.failcount, 0) as "FailedRecords",
               i.failuredetail as "FailureDetail", u.username as "UserName",
               to_char(i.importeddate, 'DD-MM-YYYY HH24:MI:SS') as "ImportedDate"
        from importdetails i join usermaster u on u.userid = i.importedby
        where i.mastername = 'FileUpload' and u.username = p_username
          and (i.originalfilename = p_filename or i.filename = p_filename)
        order by i.importid desc;
    return c;
end $$;

-- ---------------------------------------------------------------------------------------------
-- File upload reports by village (MiscellaneousOrclBAL)
-- ---------------------------------------------------------------------------------------------
-- The executed rows of a customer's uploads in a period (dd-mm-yyyy), a scheme or bill 0 for all.
create or replace function lms_fileuploadpaid(p_customerid int, p_schemeid int, p_billid int,
                                              p_from text, p_to text)
returns table (fileid int, schemeid int, billid int, village text, paymentstatus varchar, amount numeric)
language plpgsql stable as $$
begin
    return query
    select t.fileid, i.schemeid, i.billid, coalesce(t.village, ''), t.paymentstatus, coalesce(t.amount, 0)
    from tblvalidatefileupload t join importdetails i on i.importid = t.fileid
    where t.isheader = 0 and t.status = 1 and t.paymentstatus is not null
      and i.customerid = p_customerid
      and (coalesce(p_schemeid, 0) = 0 or i.schemeid = p_schemeid)
      and (coalesce(p_billid, 0) = 0 or i.billid = p_billid)
      and (p_from is null or i.importeddate >= to_date(p_from, 'DD-MM-YYYY'))
      and (p_to is null or i.importeddate < to_date(p_to, 'DD-MM-YYYY') + 1);
end $$;

create or replace function getfileuploadreportvillage(v_customerid int, v_schemeid int, v_billid int, v_villege text,
                                                      v_fromdate text, v_todate text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select p.village as "VILLAGE", p.fileid as "FILEID", p.schemeid::text as "SCHEME", p.billid::text as "Bill",
               count(*) filter (where p.paymentstatus = 'Paid') as "SUCCESS",
               coalesce(sum(p.amount) filter (where p.paymentstatus = 'Paid'), 0) as "SUCCESSAMOUNT",
               count(*) filter (where p.paymentstatus = 'Failed') as "FAIL",
               coalesce(sum(p.amount) filter (where p.paymentstatus = 'Failed'), 0) as "FAILAMOUNT",
               count(*) filter (where p.paymentstatus = 'Cancelled') as "CANCELLED",
               coalesce(sum(p.amount) filter (where p.paymentstatus = 'Cancelled'), 0) as "CANCELLEDAMOUNT",
               count(*) filter (where p.paymentstatus in ('Processing', 'Awaiting')) as "AwaitingStatus",
               coalesce(sum(p.amount) filter (where p.paymentstatus in ('Processing', 'Awaiting')), 0) as "AwaitingStatusAmount",
               count(*) as "Total", sum(p.amount) as "ToatalAmount"
        from lms_fileuploadpaid(v_customerid, v_schemeid, v_billid, v_fromdate, v_todate) p
        where v_villege is null or lower(p.village) = lower(v_villege)
        group by p.village, p.fileid, p.schemeid, p.billid
        order by p.village, p.fileid;
end $$;

create or replace function getdownloadreport(v_customerid int, v_schemeid int, v_billid int,
                                             v_fromdate text, v_todate text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select p.village as "VILLAGE",
               count(*) filter (where p.paymentstatus = 'Paid') as "SUCCESS",
               coalesce(sum(p.amount) filter (where p.paymentstatus = 'Paid'), 0) as "SUCCESSAMOUNT",
               count(*) filter (where p.paymentstatus = 'Failed') as "FAIL",
               coalesce(sum(p.amount) filter (where p.paymentstatus = 'Failed'), 0) as "FAILAMOUNT",
               count(*) filter (where p.paymentstatus = 'Cancelled') as "CANCELLED",
               coalesce(sum(p.amount) filter (where p.paymentstatus = 'Cancelled'), 0) as "CANCELLEDAMOUNT",
               count(*) filter (where p.paymentstatus in ('Processing', 'Awaiting')) as "AwaitingStatus",
               coalesce(sum(p.amount) filter (where p.paymentstatus in ('Processing', 'Awaiting')), 0) as "AwaitingStatusAmount",
               count(*) as "Total", sum(p.amount) as "ToatalAmount"
        from lms_fileuploadpaid(v_customerid, v_schemeid, v_billid, v_fromdate, v_todate) p
        group by p.village
        order by p.village;
end $$;

-- The rows of one village in one upload of a customer: those of a status (Paid, Failed, Cancelled,
-- Awaiting: awaiting also takes the rows not yet sent), or all of them.
create or replace function getvillagereportfailedrecords(v_village text, v_fileid text, v_customerid int, v_status text)
returns refcursor language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select t.id as "RecordId", t.fileid as "FileId", t.beneficiaryname as "BeneficiaryName",
               t.accountnumber as "AccountNumber", t.ifsccode as "IFSCCode", t.village as "Village",
               t.amount as "Amount", t.ucccode as "UCCCode", t.paymentstatus as "PaymentStatus",
               t.utrnumber as "UTRNumber", t.errormessage as "Remarks", t.executeddate as "ExecutedDate"
        from tblvalidatefileupload t join importdetails i on i.importid = t.fileid
        where t.isheader = 0 and t.status = 1 and t.paymentstatus is not null
          and i.customerid = v_customerid and t.fileid::text = v_fileid
          and lower(coalesce(t.village, '')) = lower(coalesce(v_village, ''))
          and (v_status is null or lower(t.paymentstatus) = lower(v_status)
               or lower(v_status) in ('awaiting', 'awaitingstatus') and t.paymentstatus in ('Processing', 'Awaiting'))
        order by t.id;
    return c;
end $$;

create or replace function getvillagereporttotalrecords(v_village text, v_fileid text, v_customerid int)
returns refcursor language sql as $$ select getvillagereportfailedrecords(v_village, v_fileid, v_customerid, null) $$;

-- ---------------------------------------------------------------------------------------------
-- Tahsil dashboard (TahsilDashboardOrclBAL): a customer's file uploads and their payments
-- ---------------------------------------------------------------------------------------------
-- The period a dashboard type names: 1 today, 2 the last 7 days, 3 the last 30 days, 4 the last
-- year; any other type, all time.
create or replace function lms_tahsilsince(p_type int) returns timestamp
language sql stable as $$
    select case p_type when 1 then current_date::timestamp
                       when 2 then current_date - 6
                       when 3 then current_date - 29
                       when 4 then (current_date - interval '1 year')::timestamp
                       else '-infinity'::timestamp end
$$;

-- The customers that use file uploads (have a file mapping), for the dashboard's picker.
create or replace function getcustomersfortahsildashboard(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select c.custpkid, c.customername from customermaster c
        where c.isdelete = 0 and lms_misccustomervisible(v_userid, c.custpkid)
          and exists (select 1 from filemapping f where f.customerid = c.custpkid and f.isdelete = 0)
        order by c.customername;
end $$;

-- Uploads before execution: still loading, accepted, refused by validation.
create or replace function beforeexecfilestahsildashboard(v_type int, v_customerid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select count(*) filter (where i.status not in ('Imported', 'Failed')) as "ProcessingFiles",
               count(*) filter (where i.status = 'Imported') as "SuccessFiles",
               count(*) filter (where i.status = 'Failed') as "FailedFiles"
        from importdetails i
        where i.mastername = 'FileUpload' and i.customerid = v_customerid
          and i.importeddate >= lms_tahsilsince(v_type);
end $$;

-- Accepted uploads in execution: some rows not yet paid or answered, all paid, some failed or
-- cancelled.
create or replace function afterexecfilestahsildashboard(v_type int, v_customerid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select count(*) filter (where f.open > 0) as "ProcessingFiles",
               count(*) filter (where f.open = 0 and f.failed = 0) as "SuccessFiles",
               count(*) filter (where f.open = 0 and f.failed > 0) as "FailedFiles"
        from (select i.importid,
                     count(*) filter (where t.paymentstatus in ('Processing', 'Awaiting')) as open,
                     count(*) filter (where t.paymentstatus in ('Failed', 'Cancelled')) as failed
              from importdetails i join tblvalidatefileupload t on t.fileid = i.importid
              where i.mastername = 'FileUpload' and i.status = 'Imported' and i.customerid = v_customerid
                and i.importeddate >= lms_tahsilsince(v_type)
                and t.isheader = 0 and t.paymentstatus is not null
              group by i.importid) f;
end $$;

-- The amounts of a customer's accepted rows since a time, by where they stand.
create or replace function lms_tahsilamounts(p_customerid int, p_since timestamp)
returns table (processingamount numeric, paidamount numeric, failcancelledamount numeric, awaitingamount numeric)
language plpgsql stable as $$
begin
    return query
    select coalesce(sum(t.amount) filter (where t.paymentstatus = 'Processing'), 0),
           coalesce(sum(t.amount) filter (where t.paymentstatus = 'Paid'), 0),
           coalesce(sum(t.amount) filter (where t.paymentstatus in ('Failed', 'Cancelled')), 0),
           coalesce(sum(t.amount) filter (where t.paymentstatus = 'Awaiting'), 0)
    from tblvalidatefileupload t join importdetails i on i.importid = t.fileid
    where i.mastername = 'FileUpload' and i.customerid = p_customerid and i.importeddate >= p_since
      and t.isheader = 0 and t.paymentstatus is not null;
end $$;

create or replace function getcarddetailstahsildashboard(v_type int, v_customerid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select a.processingamount as "Processingamount", a.paidamount as "Paidamount",
               a.failcancelledamount as "FailCancelledamount", a.awaitingamount as "Awaitingamount"
        from lms_tahsilamounts(v_customerid, lms_tahsilsince(v_type)) a;
end $$;

create or replace function gettrancarddatatahsildashboard(v_customerid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select a.processingamount as "Processingamount", a.paidamount as "Paidamount",
               a.failcancelledamount as "FailCancelledamount", a.awaitingamount as "Awaitingamount"
        from lms_tahsilamounts(v_customerid, '-infinity') a;
end $$;

-- The share (per cent of the amount) of each state in the period.
create or replace function getconversratetahsildashboard(v_type int, v_customerid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select round(100 * a.processingamount / t.total, 2) as "Processingamount",
               round(100 * a.paidamount / t.total, 2) as "Paidamount",
               round(100 * a.failcancelledamount / t.total, 2) as "FailCancelledamount",
               round(100 * a.awaitingamount / t.total, 2) as "Awaitingamount"
        from lms_tahsilamounts(v_customerid, lms_tahsilsince(v_type)) a,
             lateral (select nullif(a.processingamount + a.paidamount + a.failcancelledamount + a.awaitingamount, 0) as total) t
        where t.total is not null;
end $$;

-- The amounts by upload day, oldest first.
create or replace function gettrandetailstahsildashboard(v_customerid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select coalesce(sum(t.amount) filter (where t.paymentstatus = 'Processing'), 0) as "Processingamount",
               coalesce(sum(t.amount) filter (where t.paymentstatus = 'Paid'), 0) as "Paidamount",
               coalesce(sum(t.amount) filter (where t.paymentstatus in ('Failed', 'Cancelled')), 0) as "FailCancelledamount",
               coalesce(sum(t.amount) filter (where t.paymentstatus = 'Awaiting'), 0) as "Awaitingamount",
               to_char(i.importeddate::date, 'DD-MM-YYYY') as "createddate"
        from tblvalidatefileupload t join importdetails i on i.importid = t.fileid
        where i.mastername = 'FileUpload' and i.customerid = v_customerid
          and t.isheader = 0 and t.paymentstatus is not null
        group by i.importeddate::date
        order by i.importeddate::date;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Agency-wise details (AgencyWiseDetailsOrclBAL): the agencies (customers) and their accounts
-- ---------------------------------------------------------------------------------------------
create or replace function getcustomerlistforagencywisedetails(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select c.custpkid as "CUSTPKID", c.customername as "CUSTOMERNAME" from customermaster c
        where c.isdelete = 0 and c.status = 1 and lms_misccustomervisible(v_userid, c.custpkid)
        order by c.customername;
end $$;

-- The approved, active accounts of those agencies (name and number as stored: encrypted).
create or replace function getaccountlistforagencywisedetails(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select a.accountid as "ACCOUNTID", a.accountname as "ACCOUNTNAME", a.accountnumber as "ACCOUNTNUMBER",
               a.customerid as "CUSTOMERID", c.customername as "CUSTOMERNAME"
        from accountmaster a join customermaster c on c.custpkid = a.customerid
        where c.isdelete = 0 and a.accountstatus = 1 and a.reviewstatus in (2, 5, 6, 8, 9)
          and lms_misccustomervisible(v_userid, c.custpkid)
        order by c.customername, a.accountid;
end $$;

-- ---------------------------------------------------------------------------------------------
-- The scheme and bill pick lists of the village reports (MiscellaneousOrclBAL)
-- ---------------------------------------------------------------------------------------------
-- The schemes of the user's customer (every scheme for a bank user); the payments' getschemelist
-- takes only the cursor, this one the user too.
create or replace function getschemelist(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select s.smschemeid as "SMSCHEMEID", s.smschemename as "SMSCHEMENAME", s.smcustomerid as "CUSTOMERID"
        from schememaster s
        where s.isdelete = 0 and (lms_usercustomer(v_userid) = 0 or s.smcustomerid = lms_usercustomer(v_userid))
        order by s.smschemename;
end $$;

-- The schemes' active bills (db/45_schemes.sql).
create or replace function getbilllist(v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select b.billid as "BILLID", b.billname as "BILLNAME", b.schemeid as "SCHEMEID"
        from schemebill b where b.status = 1 order by b.billname;
end $$;
