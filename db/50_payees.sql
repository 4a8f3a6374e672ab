-- Payees (api/PayeeMasterApi) and AOE/IEC payees (api/AOEandIECPayeeApi): the masters, their
-- pending edits, audit history and joint members, the rows of their file uploads and the queue of
-- report exports. Names, account numbers, mobile numbers, e-mail and addresses are stored encrypted
-- (clsEncr.Encrypt; lms_encrypt of db/32_users.sql in SQL).
--
-- Review steps (maker-checker, as the other masters): a new payee waits with review status 1, an
-- edit of an approved one with 4 (the edit waits in the *edited table), a delete with 7; the
-- checker's Status 2 approves (1->2, 4->5, 7->8 deleted), 3 rejects (1->3, 4->6, 7->9).
-- Request types: 1 add, 2 edit, 3 delete. payeestatus: 1 active, 0 inactive.

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------
create table if not exists payeemaster (
    payeeid        serial primary key,
    payeetitle     varchar(20),
    payeename      text,                  -- encrypted
    payeetype      varchar(50),
    mobilenumber   text,                  -- encrypted
    address        text,                  -- encrypted
    emailid        text,                  -- encrypted
    bankname       varchar(150),
    accountnumber  text,                  -- encrypted
    ifsccode       varchar(20),
    accounttype    varchar(50),
    aadharnumber   varchar(20),
    pan            varchar(20),
    tan            varchar(20),
    gstin          varchar(20),
    jobcardnumber  varchar(50),
    wardid         varchar(50),
    payeestatus    int not null default 1,
    status         int not null default 0,
    reviewstatus   int not null default 1,
    requesttype    int not null default 1,
    isdelete       int not null default 0,
    balance        numeric(18,2) not null default 0,
    customerid     int not null default 0,
    importid       int,
    createdby      int,
    createddate    timestamp not null default localtimestamp,
    updatedby      int,
    updateddate    timestamp
);
-- A self-help group is a payee of type SHG (the work orders of db/55 name them).
alter table payeemaster add column if not exists isshg int
    generated always as (case when upper(coalesce(payeetype, '')) = 'SHG' then 1 else 0 end) stored;
create index if not exists payeemaster_account_idx on payeemaster (accountnumber);
create index if not exists payeemaster_import_idx on payeemaster (importid);

-- The values an add or edit asks for, until the checker answers (one row a payee).
create table if not exists payeemasteredited (
    payeeid        int primary key,
    payeetitle     varchar(20),
    payeename      text,
    payeetype      varchar(50),
    mobilenumber   text,
    address        text,
    emailid        text,
    bankname       varchar(150),
    accountnumber  text,
    ifsccode       varchar(20),
    aadharnumber   varchar(20),
    pan            varchar(20),
    tan            varchar(20),
    gstin          varchar(20),
    jobcardnumber  varchar(50),
    wardid         varchar(50),
    payeestatus    int,
    status         int,
    reviewstatus   int,
    importid       int,
    createdby      int,
    createddate    timestamp not null default localtimestamp
);

-- Field changes of a payee (action 1 edit, 2 delete, 3 add, 4 upload); the code encrypts the plain
-- values after each save.
create table if not exists payeeaudithistory (
    payeeauditid   serial primary key,
    payeeid        int not null,
    fieldname      varchar(50),
    oldvalue       text,
    newvalue       text,
    action         int not null default 1,
    createdby      int,
    createddate    timestamp not null default localtimestamp
);
create index if not exists payeeaudithistory_payee_idx on payeeaudithistory (payeeid);

-- The members of a joint account of a payee (names encrypted).
create table if not exists payeejointmembers (
    memberid       serial primary key,
    payeeid        int not null,
    membername     text,
    isdelete       varchar(2) not null default '0',
    createdby      int,
    createddate    timestamp not null default localtimestamp,
    updatedby      int,
    updateddate    timestamp
);
create index if not exists payeejointmembers_payee_idx on payeejointmembers (payeeid);

create table if not exists aeoandiecpayeemaster (
    payeeid        serial primary key,
    payeetitle     varchar(20),
    payeename      text,
    payeetype      varchar(50),
    mobilenumber   text,
    address        text,
    emailid        text,
    bankname       varchar(150),
    accountnumber  text,
    ifsccode       varchar(20),
    otherpayeetype varchar(50),
    jobcardnumber  varchar(50),
    fathername     varchar(150),
    aadharnumber   varchar(20),
    pan            varchar(20),
    tan            varchar(20),
    gstin          varchar(20),
    wardid         varchar(50),
    accounttype    varchar(20) not null default 'Single',
    payeestatus    int not null default 1,
    status         int not null default 0,
    reviewstatus   int not null default 1,
    requesttype    int not null default 1,
    isdelete       int not null default 0,
    balance        numeric(18,2) not null default 0,
    customerid     int not null default 0,
    fileid         int,
    createdby      int,
    createddate    timestamp not null default localtimestamp,
    updatedby      int,
    updateddate    timestamp
);
create index if not exists aeoandiecpayeemaster_account_idx on aeoandiecpayeemaster (accountnumber);
create index if not exists aeoandiecpayeemaster_file_idx on aeoandiecpayeemaster (fileid);

create table if not exists aeoandiecpayeemasteredited (
    payeeid        int primary key,
    payeetitle     varchar(20),
    payeename      text,
    payeetype      varchar(50),
    mobilenumber   text,
    address        text,
    emailid        text,
    bankname       varchar(150),
    accountnumber  text,
    ifsccode       varchar(20),
    otherpayeetype varchar(50),
    jobcardnumber  varchar(50),
    fathername     varchar(150),
    aadharnumber   varchar(20),
    pan            varchar(20),
    tan            varchar(20),
    gstin          varchar(20),
    wardid         varchar(50),
    accounttype    varchar(20),
    payeestatus    int,
    status         int,
    reviewstatus   int,
    fileid         int,
    createdby      int,
    createddate    timestamp not null default localtimestamp
);

create table if not exists aeoandiecpayeeaudithistory (
    aeoandiecpayeeauditid serial primary key,
    payeeid        int not null,
    fieldname      varchar(50),
    oldvalue       text,
    newvalue       text,
    action         int not null default 1,
    createdby      int,
    createddate    timestamp not null default localtimestamp
);
create index if not exists aeoandiecpayeeaudithistory_payee_idx on aeoandiecpayeeaudithistory (payeeid);

-- The rows of an uploaded payee file (tblValidate + module name) as the loader inserts them, with
-- the validation outcome: status 1 valid, 2 invalid.
create table if not exists tblvalidatepayee (
    id                    bigserial primary key,
    fileid                int not null,
    uploadtype            varchar(10),
    payeetitle            text,
    payeename             text,
    emailid               text,
    mobilenumber          text,
    address               text,
    bankname              text,
    bankaccountnumber     text,
    ifsccode              text,
    pan                   text,
    tan                   text,
    gstin                 text,
    aadharnumber          text,
    jobcardnumber         text,
    ward                  text,
    decryptaccountnumber  text,             -- the account number encrypted (clsEncr.Encrypt)
    status                int not null default 0,
    errormessage          text,
    inserteddate          timestamp not null default localtimestamp
);
create index if not exists tblvalidatepayee_file_idx on tblvalidatepayee (fileid, id);

create table if not exists tblvalidateaeoandiecpayee (
    id                    bigserial primary key,
    fileid                int not null,
    payeetitle            text,
    payeename             text,
    payeetype             text,
    emailid               text,
    mobilenumber          text,
    address               text,
    bankname              text,
    bankaccountnumber     text,
    ifsccode              text,
    aadharnumber          text,
    otherpayeetype        text,
    jobcardnumber         text,
    decryptaccountnumber  text,
    status                int not null default 0,
    errormessage          text,
    inserteddate          timestamp not null default localtimestamp
);
create index if not exists tblvalidateaeoandiecpayee_file_idx on tblvalidateaeoandiecpayee (fileid, id);

-- A payee upload is an importdetails row (db/30_customers.sql) of mastername PAYEE or AEOANDIECPAYEE.
alter table if exists importdetails add column if not exists payeetype varchar(50);
alter table if exists importdetails add column if not exists successcount int;
alter table if exists importdetails add column if not exists failcount int;
alter table if exists importdetails add column if not exists validatedby int;
alter table if exists importdetails add column if not exists validateddate timestamp;

-- Requests for a payee report export (module PAYEE or AOEIECPAYEE): the filters asked, who asked;
-- the file name is filled in when the report file is made (servicestatus).
create table if not exists payeeexportrequest (
    requestid          serial primary key,
    module             varchar(20) not null,
    payeename          text,
    payeetype          text,
    createdby          text,
    createddate        text,
    requesttype        text,
    jobcardnumber      text,
    status             text,
    requestcreatedby   int,
    filename           varchar(300),
    servicestatus      varchar(50),
    totalcount         text,
    requestdate        timestamp not null default localtimestamp
);
create index if not exists payeeexportrequest_user_idx on payeeexportrequest (module, requestcreatedby);

-- ---------------------------------------------------------------------------------------------
-- Helpers
-- ---------------------------------------------------------------------------------------------
-- A value of an XML row by element name.
create or replace function lms_payee_xml(p_row xml, p_name text) returns text
language sql immutable as $$
    select nullif(trim((xpath('/*/' || p_name || '/text()', p_row))[1]::text), '')
$$;

create or replace function lms_payee_statustext(p_reviewstatus int) returns text
language sql immutable as $$
    select case when p_reviewstatus in (1, 4, 7) then 'Pending'
                when p_reviewstatus in (2, 5, 8) then 'Approved'
                when p_reviewstatus in (3, 6, 9) then 'Rejected' else '' end
$$;

-- The next review status after the checker's answer (2 approve, 3 reject), null when none.
create or replace function lms_payee_nextreview(p_reviewstatus int, p_status int) returns int
language sql immutable as $$
    select case when p_status = 2 and p_reviewstatus in (1, 4, 7) then p_reviewstatus + 1
                when p_status = 3 and p_reviewstatus in (1, 4, 7) then p_reviewstatus + 2 end
$$;

-- ---------------------------------------------------------------------------------------------
-- Payee master
-- ---------------------------------------------------------------------------------------------
create or replace view lms_payee_list as
select p.payeeid as "PayeeId", p.payeetitle as "payeetitle", p.payeename as "PayeeName", p.payeetype as "PayeeType",
       p.emailid as "EmailId", p.mobilenumber as "MobileNumber",
       case when p.payeestatus = 1 then 'Active' else 'Inactive' end as "PayeeStatus",
       cu.firstname as "FirstName", p.reviewstatus as "ReviewStatus", p.payeestatus as "StatusNumber",
       case p.requesttype when 1 then 'Add' when 2 then 'Edit' when 3 then 'Delete' else '' end as "RequestType",
       coalesce(p.updateddate, p.createddate) as "sortdate", p.updateddate as "updateddate",
       uu.firstname as "UpdatedName", p.address as "Address", p.bankname as "BankName",
       p.accountnumber as "AccountNumber", p.ifsccode as "IFSCCode", p.pan as "PAN", p.tan as "TAN",
       p.gstin as "GSTIN", coalesce(p.createdby, 0) as "CreatedBy", p.jobcardnumber as "JOBCARDNUMBER",
       p.wardid as "WARDID", p.status as "Status", p.aadharnumber as "AadharNumber",
       p.isdelete, p.customerid, p.createddate, p.requesttype, cu.username as createdname
from payeemaster p
left join usermaster cu on cu.userid = p.createdby
left join usermaster uu on uu.userid = p.updatedby;

create or replace function getpayeemaster(v_userid int, v_payeeid int, p_pageno int, v_pagesize int, v_payeename text,
    v_payeetype text, v_emailid text, v_mobilenumber text, v_createdby text, v_createddate timestamp,
    v_requesttype int, v_status int, v_sortorder text, v_jobcardnumber text,
    v_cursor inout refcursor, v_cursor1 inout refcursor)
language plpgsql as $$
begin
    create temporary table if not exists lms_payee_page on commit drop as select * from lms_payee_list where false;
    delete from lms_payee_page;
    insert into lms_payee_page
    select * from lms_payee_list l
    where l.isdelete = 0 and lms_benef_usercustomer(v_userid, l.customerid)
      and (coalesce(v_payeeid, 0) = 0 or l."PayeeId" = v_payeeid)
      and (v_payeename is null or l."PayeeName" = v_payeename)
      and (v_payeetype is null or l."PayeeType" = v_payeetype)
      and (v_emailid is null or l."EmailId" in (v_emailid, lms_encrypt(v_emailid)))
      and (v_mobilenumber is null or l."MobileNumber" in (v_mobilenumber, lms_encrypt(v_mobilenumber)))
      and (v_createdby is null or v_createdby in (l."FirstName", l.createdname, lms_encrypt(l.createdname)))
      and (v_createddate is null or l.createddate::date = v_createddate::date)
      and (v_requesttype is null or l.requesttype = v_requesttype)
      and (v_status is null or l."ReviewStatus" = v_status)
      and (v_jobcardnumber is null or l."JOBCARDNUMBER" = v_jobcardnumber);
    open v_cursor for
        select * from lms_payee_page
        order by case when lower(coalesce(v_sortorder, 'desc')) = 'asc' then sortdate end asc,
                 sortdate desc, "PayeeId" desc
        offset case when p_pageno is null or v_pagesize is null then 0 else (greatest(p_pageno, 1) - 1) * v_pagesize end
        limit v_pagesize;
    open v_cursor1 for select count(*) as "count" from lms_payee_page;
end $$;

-- Audit rows for the plain fields that changed between two versions of a payee.
create or replace function lms_payee_audit(p_payeeid int, p_old payeemaster, p_new payeemaster, p_action int, p_userid int)
returns void language plpgsql as $$
begin
    insert into payeeaudithistory (payeeid, fieldname, oldvalue, newvalue, action, createdby)
    select p_payeeid, f, o, n, p_action, p_userid
    from (values ('PayeeTitle', p_old.payeetitle, p_new.payeetitle), ('PayeeType', p_old.payeetype, p_new.payeetype),
                 ('BankName', p_old.bankname, p_new.bankname), ('IFSCCode', p_old.ifsccode, p_new.ifsccode),
                 ('AadharNumber', p_old.aadharnumber, p_new.aadharnumber), ('PAN', p_old.pan, p_new.pan),
                 ('TAN', p_old.tan, p_new.tan), ('GSTIN', p_old.gstin, p_new.gstin),
                 ('JobCardNumber', p_old.jobcardnumber, p_new.jobcardnumber), ('WardId', p_old.wardid, p_new.wardid),
                 ('PayeeStatus', p_old.payeestatus::text, p_new.payeestatus::text)) v(f, o, n)
    where coalesce(o, '') <> coalesce(n, '');
end $$;

-- Adds (v_PayeeId 0) or edits a payee. The same account number and IFSC twice is refused; an edit
-- of an approved payee waits in payeemasteredited. Answers Message and CURRENTPAYEEID.
create or replace function addupdatepayeemaster(v_payeeid int, v_payeetitle text, v_payeename text, v_payeetype text,
    v_mobilnumber text, v_address text, v_emailid text, v_bankname text, v_accountnumber text, v_ifsccode text,
    v_aadharnumber text, v_pan text, v_tan text, v_gstin text, v_payeestatus int, v_reviewstatus int, v_userid int,
    v_jobcardnumber text, v_wardid text, v_status text, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_id int := coalesce(v_payeeid, 0);
    v_old payeemaster;
    v_new payeemaster;
begin
    if exists (select 1 from payeemaster where accountnumber = v_accountnumber and upper(ifsccode) = upper(v_ifsccode)
               and isdelete = 0 and payeeid <> v_id) then
        open v_cursor for select 'Payee with this account number and IFSC code already exists' as "Message", v_id as "CURRENTPAYEEID";
        return;
    end if;
    if v_id = 0 then
        insert into payeemaster (payeetitle, payeename, payeetype, mobilenumber, address, emailid, bankname, accountnumber,
            ifsccode, aadharnumber, pan, tan, gstin, jobcardnumber, wardid, payeestatus, status, reviewstatus, requesttype,
            customerid, createdby)
        values (v_payeetitle, v_payeename, v_payeetype, v_mobilnumber, v_address, v_emailid, v_bankname, v_accountnumber,
            upper(v_ifsccode), v_aadharnumber, v_pan, v_tan, v_gstin, v_jobcardnumber, v_wardid, coalesce(v_payeestatus, 1),
            coalesce(lms_int(v_status), 0), 1, 1, lms_usercustomer(v_userid), v_userid)
        returning * into v_new;
        v_id := v_new.payeeid;
        insert into payeemasteredited (payeeid, payeetitle, payeename, payeetype, mobilenumber, address, emailid, bankname,
            accountnumber, ifsccode, aadharnumber, pan, tan, gstin, jobcardnumber, wardid, payeestatus, status, reviewstatus, createdby)
        select payeeid, payeetitle, payeename, payeetype, mobilenumber, address, emailid, bankname, accountnumber, ifsccode,
               aadharnumber, pan, tan, gstin, jobcardnumber, wardid, payeestatus, status, reviewstatus, createdby
        from payeemaster where payeeid = v_id
        on conflict (payeeid) do nothing;
        perform lms_payee_audit(v_id, null::payeemaster, v_new, 3, v_userid);
        open v_cursor for select 'Payee details saved successfully' as "Message", v_id as "CURRENTPAYEEID";
        return;
    end if;
    select * into v_old from payeemaster where payeeid = v_id and isdelete = 0;
    if v_old.payeeid is null then
        open v_cursor for select 'Payee not found' as "Message", 0 as "CURRENTPAYEEID";
        return;
    end if;
    if v_old.reviewstatus in (7) then
        open v_cursor for select 'Payee delete request is pending' as "Message", v_id as "CURRENTPAYEEID";
        return;
    end if;
    v_new := v_old;
    v_new.payeetitle := v_payeetitle; v_new.payeename := v_payeename; v_new.payeetype := v_payeetype;
    v_new.mobilenumber := v_mobilnumber; v_new.address := v_address; v_new.emailid := v_emailid;
    v_new.bankname := v_bankname; v_new.accountnumber := v_accountnumber; v_new.ifsccode := upper(v_ifsccode);
    v_new.aadharnumber := v_aadharnumber; v_new.pan := v_pan; v_new.tan := v_tan; v_new.gstin := v_gstin;
    v_new.jobcardnumber := v_jobcardnumber; v_new.wardid := v_wardid;
    v_new.payeestatus := coalesce(v_payeestatus, v_old.payeestatus);
    v_new.status := coalesce(lms_int(v_status), v_old.status);
    if v_old.reviewstatus in (1, 3) then
        -- never approved: the add request itself changes and waits again
        update payeemaster
           set payeetitle = v_new.payeetitle, payeename = v_new.payeename, payeetype = v_new.payeetype,
               mobilenumber = v_new.mobilenumber, address = v_new.address, emailid = v_new.emailid,
               bankname = v_new.bankname, accountnumber = v_new.accountnumber, ifsccode = v_new.ifsccode,
               aadharnumber = v_new.aadharnumber, pan = v_new.pan, tan = v_new.tan, gstin = v_new.gstin,
               jobcardnumber = v_new.jobcardnumber, wardid = v_new.wardid, payeestatus = v_new.payeestatus,
               status = v_new.status, reviewstatus = 1, requesttype = 1, updatedby = v_userid, updateddate = localtimestamp
         where payeeid = v_id;
    else
        update payeemaster set reviewstatus = 4, requesttype = 2, updatedby = v_userid, updateddate = localtimestamp
         where payeeid = v_id;
    end if;
    insert into payeemasteredited (payeeid, payeetitle, payeename, payeetype, mobilenumber, address, emailid, bankname,
        accountnumber, ifsccode, aadharnumber, pan, tan, gstin, jobcardnumber, wardid, payeestatus, status, reviewstatus, createdby)
    values (v_id, v_new.payeetitle, v_new.payeename, v_new.payeetype, v_new.mobilenumber, v_new.address, v_new.emailid,
        v_new.bankname, v_new.accountnumber, v_new.ifsccode, v_new.aadharnumber, v_new.pan, v_new.tan, v_new.gstin,
        v_new.jobcardnumber, v_new.wardid, v_new.payeestatus, v_new.status,
        case when v_old.reviewstatus in (1, 3) then 1 else 4 end, v_userid)
    on conflict (payeeid) do update
       set payeetitle = excluded.payeetitle, payeename = excluded.payeename, payeetype = excluded.payeetype,
           mobilenumber = excluded.mobilenumber, address = excluded.address, emailid = excluded.emailid,
           bankname = excluded.bankname, accountnumber = excluded.accountnumber, ifsccode = excluded.ifsccode,
           aadharnumber = excluded.aadharnumber, pan = excluded.pan, tan = excluded.tan, gstin = excluded.gstin,
           jobcardnumber = excluded.jobcardnumber, wardid = excluded.wardid, payeestatus = excluded.payeestatus,
           status = excluded.status, reviewstatus = excluded.reviewstatus, createdby = excluded.createdby,
           createddate = localtimestamp;
    perform lms_payee_audit(v_id, v_old, v_new, 1, v_userid);
    open v_cursor for select 'Payee details updated successfully' as "Message", v_id as "CURRENTPAYEEID";
end $$;

-- The payee as it will be once approved: its pending edit when there is one.
create or replace function geteditedpayeemasterbyid(v_payeeid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select p.payeeid as "PayeeId", coalesce(e.payeetitle, p.payeetitle) as "payeetitle",
               coalesce(e.payeename, p.payeename) as "PayeeName", coalesce(e.payeetype, p.payeetype) as "payeeType",
               coalesce(e.payeestatus, p.payeestatus)::text as "PayeeStatus",
               case when e.payeeid is null then p.mobilenumber else e.mobilenumber end as "MobileNumber",
               case when e.payeeid is null then p.emailid else e.emailid end as "EmailId",
               case when e.payeeid is null then p.pan else e.pan end as "PAN",
               case when e.payeeid is null then p.tan else e.tan end as "TAN",
               case when e.payeeid is null then p.gstin else e.gstin end as "GSTIN",
               coalesce(e.bankname, p.bankname) as "BankName", coalesce(e.accountnumber, p.accountnumber) as "AccountNumber",
               coalesce(e.ifsccode, p.ifsccode) as "IFSCCode",
               case when e.payeeid is null then p.aadharnumber else e.aadharnumber end as "AadharNumber",
               p.reviewstatus as "ReviewStatus",
               case when e.payeeid is null then p.address else e.address end as "Address",
               case when e.payeeid is null then p.jobcardnumber else e.jobcardnumber end as "JobCardNumber",
               case when e.payeeid is null then p.wardid else e.wardid end as "WardId",
               coalesce(e.status, p.status) as "Status", p.accounttype as "AccountType"
        from payeemaster p
        left join payeemasteredited e on e.payeeid = p.payeeid and p.reviewstatus in (1, 4)
        where p.payeeid = v_payeeid and p.isdelete = 0;
end $$;

-- A delete request (7) that the checker carries out; a payee never approved goes at once.
create or replace function lms_payee_delete(p_payeeid int, p_userid int) returns text
language plpgsql as $$
declare
    v_status int;
begin
    select reviewstatus into v_status from payeemaster where payeeid = p_payeeid and isdelete = 0;
    if v_status is null then
        return 'Payee not found';
    elsif v_status in (1, 3) then
        update payeemaster set isdelete = 1, payeestatus = 0, reviewstatus = 8, requesttype = 3,
               updatedby = p_userid, updateddate = localtimestamp where payeeid = p_payeeid;
        delete from payeemasteredited where payeeid = p_payeeid;
        insert into payeeaudithistory (payeeid, fieldname, oldvalue, newvalue, action, createdby)
        values (p_payeeid, 'IsDelete', '0', '1', 2, p_userid);
        return 'Payee deleted successfully';
    elsif v_status = 7 then
        return 'Payee delete request is already pending';
    end if;
    update payeemaster set reviewstatus = 7, requesttype = 3, updatedby = p_userid, updateddate = localtimestamp
     where payeeid = p_payeeid;
    return 'Payee delete request sent for approval';
end $$;

create or replace function deletepayeebyid(v_payeeid int, v_userid int, iv_payeestatus int, v_message inout refcursor)
language plpgsql as $$
begin
    open v_message for select lms_payee_delete(v_payeeid, v_userid) as "Message";
end $$;

create or replace function deletebulkpayeebyid(v_payeeid int, v_userid int, iv_payeestatus int, v_message inout refcursor)
language plpgsql as $$
begin
    open v_message for select lms_payee_delete(v_payeeid, v_userid) as "Message";
end $$;

-- The checker's answer (2 approve, 3 reject) to the step the payee waits at.
create or replace function lms_payee_authorize(p_payeeid int, p_reviewstatus int, p_status int, p_userid int) returns int
language plpgsql as $$
declare
    v payeemaster;
    e payeemasteredited;
    v_next int;
begin
    select * into v from payeemaster where payeeid = p_payeeid and isdelete = 0;
    if v.payeeid is null or (p_reviewstatus is not null and v.reviewstatus <> p_reviewstatus) then
        return 0;
    end if;
    v_next := lms_payee_nextreview(v.reviewstatus, p_status);
    if v_next is null then
        return 0;
    end if;
    select * into e from payeemasteredited where payeeid = p_payeeid;
    if v_next = 5 and e.payeeid is not null then
        update payeemaster
           set payeetitle = e.payeetitle, payeename = e.payeename, payeetype = e.payeetype, mobilenumber = e.mobilenumber,
               address = e.address, emailid = e.emailid, bankname = e.bankname, accountnumber = e.accountnumber,
               ifsccode = e.ifsccode, aadharnumber = e.aadharnumber, pan = e.pan, tan = e.tan, gstin = e.gstin,
               jobcardnumber = e.jobcardnumber, wardid = e.wardid, payeestatus = e.payeestatus, status = e.status
         where payeeid = p_payeeid;
    end if;
    update payeemaster
       set reviewstatus = v_next,
           isdelete = case when v_next = 8 then 1 else isdelete end,
           payeestatus = case when v_next = 8 then 0 else payeestatus end,
           updatedby = p_userid, updateddate = localtimestamp
     where payeeid = p_payeeid;
    if v_next in (2, 3, 5, 6, 8) then
        delete from payeemasteredited where payeeid = p_payeeid;
    end if;
    if v_next = 8 then
        insert into payeeaudithistory (payeeid, fieldname, oldvalue, newvalue, action, createdby)
        values (p_payeeid, 'IsDelete', '0', '1', 2, p_userid);
    end if;
    return 1;
end $$;

create or replace function bulkpayeeauthorize(v_payeeid int, v_reviewstatus int, v_status int, v_userid int,
    v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select lms_payee_authorize(v_payeeid, v_reviewstatus, v_status, v_userid) as "Result";
end $$;

create or replace function bulkpayeeauthorize(v_payeeid int, v_status int, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select lms_payee_authorize(v_payeeid, null, v_status, v_userid) as "Result";
end $$;

-- Other payees the user sees with the same (encrypted) account number and IFSC code.
create or replace function checkpayeeduplicatedata(v_payeeid int, v_accountnumber text, v_ifsccode text, v_userid text,
    v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select p.payeeid as "PayeeId"
        from payeemaster p
        where p.isdelete = 0 and p.payeeid <> coalesce(v_payeeid, 0) and p.accountnumber = v_accountnumber
          and (p.ifsccode = v_ifsccode or lms_encrypt(p.ifsccode) = v_ifsccode)
          and lms_benef_usercustomer(lms_int(v_userid), p.customerid);
end $$;

create or replace function getcreatednupateddateofpayeemaster(v_payeeid int, v_cursor inout refcursor,
    v_cursor2 inout refcursor default null)
language plpgsql as $$
begin
    open v_cursor for
        select u.firstname as "FirstName", u.lastname as "LastName", to_char(p.createddate, 'DD-MM-YYYY HH12:MI AM') as "CreatedDate"
        from payeemaster p join usermaster u on u.userid = p.createdby where p.payeeid = v_payeeid;
    open v_cursor2 for
        select u.firstname as "FirstName", u.lastname as "LastName", to_char(p.updateddate, 'DD-MM-YYYY HH12:MI AM') as "UpdatedDate"
        from payeemaster p join usermaster u on u.userid = p.updatedby where p.payeeid = v_payeeid and p.updateddate is not null;
end $$;

-- 1 when another payee not deleted has the account number (plain or encrypted); acnumber is the
-- number as it is checked.
create or replace function udpispayeeumberinused(v_payeeaccountnumber text, v_payeeid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select case when exists (select 1 from payeemaster
                                 where accountnumber in (trim(v_payeeaccountnumber), lms_encrypt(trim(v_payeeaccountnumber)))
                                   and isdelete = 0 and payeeid <> coalesce(v_payeeid, 0))
                    then 1 else 0 end as result,
               trim(v_payeeaccountnumber) as acnumber;
end $$;

-- 1 when another payee not deleted has the name (plain or encrypted).
create or replace function udpispayeenameinused(v_payeename text, v_payeeid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select case when exists (select 1 from payeemaster
                                 where payeename in (trim(v_payeename), lms_encrypt(trim(v_payeename)))
                                   and isdelete = 0 and payeeid <> coalesce(v_payeeid, 0))
                    then 1 else 0 end as result;
end $$;

-- The rows of an upload template (UploadPayee): each becomes a payee waiting for approval;
-- answers the number saved (msg).
create or replace function udpuploadpayee(v_uploadpayeexml text, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    r xml;
    n int := 0;
    v_value text;
    v_id int;
begin
    for r in select unnest(xpath('/UploadPayee/Rows', v_uploadpayeexml::xml)) loop
        v_value := lms_payee_xml(r, 'MobileOrIFSC');
        insert into payeemaster (payeename, accountnumber, accounttype, mobilenumber, ifsccode, payeestatus,
                                 reviewstatus, requesttype, customerid, createdby)
        values (lms_encrypt(lms_payee_xml(r, 'PayeeName')), lms_encrypt(lms_payee_xml(r, 'PayeeAccountNumber')),
                lms_payee_xml(r, 'PayeeAccountType'),
                case when v_value ~ '^[0-9]+$' then lms_encrypt(v_value) end,
                case when v_value ~ '^[0-9]+$' then null else upper(v_value) end,
                1, 1, 1, lms_usercustomer(v_userid), v_userid)
        returning payeeid into v_id;
        insert into payeeaudithistory (payeeid, fieldname, oldvalue, newvalue, action, createdby)
        values (v_id, 'PayeeAccountType', '', lms_payee_xml(r, 'PayeeAccountType'), 4, v_userid);
        n := n + 1;
    end loop;
    open v_cursor for select n as msg;
end $$;

-- A joint member of a payee: added (v_MemberId 0), renamed or marked deleted (v_IsDelete '1').
create or replace function managejointmembers(v_memberid int, v_payeeid int, v_membername text, v_isdelete text,
    v_createdby int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_id int := coalesce(v_memberid, 0);
begin
    if v_id = 0 then
        insert into payeejointmembers (payeeid, membername, isdelete, createdby)
        values (v_payeeid, v_membername, coalesce(v_isdelete, '0'), v_createdby)
        returning memberid into v_id;
    else
        update payeejointmembers
           set membername = v_membername, isdelete = coalesce(v_isdelete, isdelete), updatedby = v_createdby,
               updateddate = localtimestamp
         where memberid = v_id and payeeid = v_payeeid;
    end if;
    open v_cursor for select v_id as "MemberId";
end $$;

create or replace function getjointmembersbypayeeid(v_payeeid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select memberid as "MemberId", membername as "MemberName", isdelete as "ISDELETE"
        from payeejointmembers where payeeid = v_payeeid and isdelete = '0' order by memberid;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Report export requests
-- ---------------------------------------------------------------------------------------------
create or replace function lms_payee_saveexport(p_module text, p_payeename text, p_payeetype text, p_createdby text,
    p_createddate text, p_requesttype text, p_jobcardnumber text, p_status text, p_requestcreatedby text,
    p_filename text, p_servicestatus text, p_totalcount text) returns int
language plpgsql as $$
declare
    v_id int;
begin
    insert into payeeexportrequest (module, payeename, payeetype, createdby, createddate, requesttype, jobcardnumber,
        status, requestcreatedby, filename, servicestatus, totalcount)
    values (p_module, p_payeename, p_payeetype, p_createdby, p_createddate, p_requesttype, p_jobcardnumber, p_status,
        lms_int(p_requestcreatedby), p_filename, coalesce(p_servicestatus, 'Pending'), p_totalcount)
    returning requestid into v_id;
    return v_id;
end $$;

create or replace function saveexportpayeedetails(v_payeename text, v_payeetype text, v_createdby text, v_createddate text,
    v_requesttype text, v_jobcardnumber text, v_status text, v_requestcreatedby text, v_filename text,
    v_servicestatus text, v_totalcount text) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for select lms_payee_saveexport('PAYEE', v_payeename, v_payeetype, v_createdby, v_createddate, v_requesttype,
        v_jobcardnumber, v_status, v_requestcreatedby, v_filename, v_servicestatus, v_totalcount) as "RequestId";
    return next c;
end $$;

create or replace function getexportpayeereportuser(v_userid text, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select requestid as "REQUESTID", requestdate as "REQUESTDATE", filename as "FILENAME", servicestatus as "SERVICESTATUS"
        from payeeexportrequest where module = 'PAYEE' and requestcreatedby = lms_int(v_userid)
        order by requestid desc;
end $$;

create or replace function saveexportaoeiecpayeedetails(v_payeename text, v_payeetype text, v_createdby text,
    v_createddate text, v_requesttype text, v_jobcardnumber text, v_status text, v_requestcreatedby text,
    v_filename text, v_servicestatus text, v_totalcount text) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for select lms_payee_saveexport('AOEIECPAYEE', v_payeename, v_payeetype, v_createdby, v_createddate,
        v_requesttype, v_jobcardnumber, v_status, v_requestcreatedby, v_filename, v_servicestatus, v_totalcount) as "RequestId";
    return next c;
end $$;

create or replace function getexportaoeiecpayeereportuser(v_userid text, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select requestid as "REQUESTID", requestdate as "REQUESTDATE", filename as "FILENAME", servicestatus as "SERVICESTATUS"
        from payeeexportrequest where module = 'AOEIECPAYEE' and requestcreatedby = lms_int(v_userid)
        order by requestid desc;
end $$;

-- ---------------------------------------------------------------------------------------------
-- AOE/IEC payee master
-- ---------------------------------------------------------------------------------------------
create or replace view lms_aoepayee_list as
select p.payeeid as "PayeeId", p.payeename as "PayeeName", p.payeetype as "PayeeType",
       p.emailid as "EmailId", p.mobilenumber as "MobileNumber",
       case when p.payeestatus = 1 then 'Active' else 'Inactive' end as "PayeeStatus",
       cu.firstname as "FirstName", p.reviewstatus as "ReviewStatus",
       case p.requesttype when 1 then 'Add' when 2 then 'Edit' when 3 then 'Delete' else '' end as "RequestType",
       coalesce(p.updateddate, p.createddate) as "sortdate", p.updateddate as "updateddate",
       uu.firstname as "UpdatedName", p.address as "Address", p.bankname as "BankName",
       p.accountnumber as "AccountNumber", coalesce(p.createdby, 0) as "CreatedBy", p.ifsccode as "IFSCCode",
       p.otherpayeetype as "OtherPayeeType", p.jobcardnumber as "JobCardNumber", p.aadharnumber as "AADHARNUMBER",
       p.wardid as "WardId", p.pan as "PAN", p.tan as "TAN", p.gstin as "GSTIN", p.status as "Status",
       p.payeestatus as "PayeeStatusNumber", p.payeetitle as "PayeeTitle", p.accounttype as "AccountType",
       p.isdelete, p.customerid, p.createddate, p.requesttype, cu.username as createdname
from aeoandiecpayeemaster p
left join usermaster cu on cu.userid = p.createdby
left join usermaster uu on uu.userid = p.updatedby;

create or replace function getaeoandiecpayeemaster(v_userid int, v_payeeid int, p_pageno int, v_pagesize int,
    v_payeename text, v_payeetype text, v_jobcardnumber text, v_emailid text, v_mobilenumber text, v_createdby text,
    v_createddate timestamp, v_requesttype int, v_status int, v_sortorder text,
    v_cursor inout refcursor, v_cursor1 inout refcursor)
language plpgsql as $$
begin
    create temporary table if not exists lms_aoepayee_page on commit drop as select * from lms_aoepayee_list where false;
    delete from lms_aoepayee_page;
    insert into lms_aoepayee_page
    select * from lms_aoepayee_list l
    where l.isdelete = 0 and lms_benef_usercustomer(v_userid, l.customerid)
      and (coalesce(v_payeeid, 0) = 0 or l."PayeeId" = v_payeeid)
      and (v_payeename is null or l."PayeeName" = v_payeename)
      and (v_payeetype is null or l."PayeeType" = v_payeetype)
      and (v_jobcardnumber is null or l."JobCardNumber" = v_jobcardnumber)
      and (v_emailid is null or l."EmailId" = v_emailid)
      and (v_mobilenumber is null or l."MobileNumber" = v_mobilenumber)
      and (v_createdby is null or v_createdby in (l."FirstName", lms_encrypt(l.createdname)))
      and (v_createddate is null or l.createddate::date = v_createddate::date)
      and (v_requesttype is null or l.requesttype = v_requesttype)
      and (v_status is null or l."ReviewStatus" = v_status);
    open v_cursor for
        select * from lms_aoepayee_page
        order by case when lower(coalesce(v_sortorder, 'desc')) = 'asc' then sortdate end asc,
                 sortdate desc, "PayeeId" desc
        offset case when p_pageno is null or v_pagesize is null then 0 else (greatest(p_pageno, 1) - 1) * v_pagesize end
        limit v_pagesize;
    open v_cursor1 for select count(*) as "count" from lms_aoepayee_page;
end $$;

create or replace function lms_aoepayee_audit(p_payeeid int, p_old aeoandiecpayeemaster, p_new aeoandiecpayeemaster,
    p_action int, p_userid int)
returns void language plpgsql as $$
begin
    insert into aeoandiecpayeeaudithistory (payeeid, fieldname, oldvalue, newvalue, action, createdby)
    select p_payeeid, f, o, n, p_action, p_userid
    from (values ('PayeeTitle', p_old.payeetitle, p_new.payeetitle), ('PayeeType', p_old.payeetype, p_new.payeetype),
                 ('BankName', p_old.bankname, p_new.bankname), ('IFSCCode', p_old.ifsccode, p_new.ifsccode),
                 ('OtherPayeeType', p_old.otherpayeetype, p_new.otherpayeetype),
                 ('JobCardNumber', p_old.jobcardnumber, p_new.jobcardnumber), ('FatherName', p_old.fathername, p_new.fathername),
                 ('AadharNumber', p_old.aadharnumber, p_new.aadharnumber), ('PAN', p_old.pan, p_new.pan),
                 ('TAN', p_old.tan, p_new.tan), ('GSTIN', p_old.gstin, p_new.gstin), ('WardId', p_old.wardid, p_new.wardid),
                 ('AccountType', p_old.accounttype, p_new.accounttype),
                 ('PayeeStatus', p_old.payeestatus::text, p_new.payeestatus::text)) v(f, o, n)
    where coalesce(o, '') <> coalesce(n, '');
end $$;

create or replace function addupdateaoeandiecpayeepayeemaster(v_payeeid int, v_payeetitle text, v_payeename text,
    v_payeetype text, v_mobilnumber text, v_address text, v_emailid text, v_bankname text, v_accountnumber text,
    v_ifsccode text, v_otherpayeetype text, v_jobcardnumber text, v_fathername text, v_aadharnumber text, v_pan text,
    v_tan text, v_gstin text, v_payeestatus int, v_reviewstatus int, v_userid int, v_wardid text, v_status text,
    v_accounttype text, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_id int := coalesce(v_payeeid, 0);
    v_old aeoandiecpayeemaster;
    v_new aeoandiecpayeemaster;
begin
    if exists (select 1 from aeoandiecpayeemaster where accountnumber = v_accountnumber and upper(ifsccode) = upper(v_ifsccode)
               and isdelete = 0 and payeeid <> v_id) then
        open v_cursor for select 'A & OE and IEC Payee with this account number and IFSC code already exists' as "Message",
                                 v_id as "CURRENTPAYEEID";
        return;
    end if;
    if v_id = 0 then
        insert into aeoandiecpayeemaster (payeetitle, payeename, payeetype, mobilenumber, address, emailid, bankname,
            accountnumber, ifsccode, otherpayeetype, jobcardnumber, fathername, aadharnumber, pan, tan, gstin, wardid,
            accounttype, payeestatus, status, reviewstatus, requesttype, customerid, createdby)
        values (v_payeetitle, v_payeename, v_payeetype, v_mobilnumber, v_address, v_emailid, v_bankname, v_accountnumber,
            upper(v_ifsccode), v_otherpayeetype, v_jobcardnumber, v_fathername, v_aadharnumber, v_pan, v_tan, v_gstin,
            v_wardid, coalesce(v_accounttype, 'Single'), coalesce(v_payeestatus, 1), coalesce(lms_int(v_status), 0),
            1, 1, lms_usercustomer(v_userid), v_userid)
        returning * into v_new;
        v_id := v_new.payeeid;
        perform lms_aoepayee_audit(v_id, null::aeoandiecpayeemaster, v_new, 3, v_userid);
        open v_cursor for select 'A & OE and IEC Payee details saved successfully' as "Message", v_id as "CURRENTPAYEEID";
        return;
    end if;
    select * into v_old from aeoandiecpayeemaster where payeeid = v_id and isdelete = 0;
    if v_old.payeeid is null then
        open v_cursor for select 'A & OE and IEC Payee not found' as "Message", 0 as "CURRENTPAYEEID";
        return;
    end if;
    if v_old.reviewstatus = 7 then
        open v_cursor for select 'A & OE and IEC Payee delete request is pending' as "Message", v_id as "CURRENTPAYEEID";
        return;
    end if;
    v_new := v_old;
    v_new.payeetitle := v_payeetitle; v_new.payeename := v_payeename; v_new.payeetype := v_payeetype;
    v_new.mobilenumber := v_mobilnumber; v_new.address := v_address; v_new.emailid := v_emailid;
    v_new.bankname := v_bankname; v_new.accountnumber := v_accountnumber; v_new.ifsccode := upper(v_ifsccode);
    v_new.otherpayeetype := v_otherpayeetype; v_new.jobcardnumber := v_jobcardnumber; v_new.fathername := v_fathername;
    v_new.aadharnumber := v_aadharnumber; v_new.pan := v_pan; v_new.tan := v_tan; v_new.gstin := v_gstin;
    v_new.wardid := v_wardid; v_new.accounttype := coalesce(v_accounttype, v_old.accounttype);
    v_new.payeestatus := coalesce(v_payeestatus, v_old.payeestatus);
    v_new.status := coalesce(lms_int(v_status), v_old.status);
    if v_old.reviewstatus in (1, 3) then
        update aeoandiecpayeemaster
           set payeetitle = v_new.payeetitle, payeename = v_new.payeename, payeetype = v_new.payeetype,
               mobilenumber = v_new.mobilenumber, address = v_new.address, emailid = v_new.emailid,
               bankname = v_new.bankname, accountnumber = v_new.accountnumber, ifsccode = v_new.ifsccode,
               otherpayeetype = v_new.otherpayeetype, jobcardnumber = v_new.jobcardnumber, fathername = v_new.fathername,
               aadharnumber = v_new.aadharnumber, pan = v_new.pan, tan = v_new.tan, gstin = v_new.gstin,
               wardid = v_new.wardid, accounttype = v_new.accounttype, payeestatus = v_new.payeestatus,
               status = v_new.status, reviewstatus = 1, requesttype = 1, updatedby = v_userid, updateddate = localtimestamp
         where payeeid = v_id;
        delete from aeoandiecpayeemasteredited where payeeid = v_id;
    else
        update aeoandiecpayeemaster set reviewstatus = 4, requesttype = 2, updatedby = v_userid, updateddate = localtimestamp
         where payeeid = v_id;
        insert into aeoandiecpayeemasteredited (payeeid, payeetitle, payeename, payeetype, mobilenumber, address, emailid,
            bankname, accountnumber, ifsccode, otherpayeetype, jobcardnumber, fathername, aadharnumber, pan, tan, gstin,
            wardid, accounttype, payeestatus, status, reviewstatus, createdby)
        values (v_id, v_new.payeetitle, v_new.payeename, v_new.payeetype, v_new.mobilenumber, v_new.address, v_new.emailid,
            v_new.bankname, v_new.accountnumber, v_new.ifsccode, v_new.otherpayeetype, v_new.jobcardnumber, v_new.fathername,
            v_new.aadharnumber, v_new.pan, v_new.tan, v_new.gstin, v_new.wardid, v_new.accounttype, v_new.payeestatus,
            v_new.status, 4, v_userid)
        on conflict (payeeid) do update
           set payeetitle = excluded.payeetitle, payeename = excluded.payeename, payeetype = excluded.payeetype,
               mobilenumber = excluded.mobilenumber, address = excluded.address, emailid = excluded.emailid,
               bankname = excluded.bankname, accountnumber = excluded.accountnumber, ifsccode = excluded.ifsccode,
               otherpayeetype = excluded.otherpayeetype, jobcardnumber = excluded.jobcardnumber,
               fathername = excluded.fathername, aadharnumber = excluded.aadharnumber, pan = excluded.pan,
               tan = excluded.tan, gstin = excluded.gstin, wardid = excluded.wardid, accounttype = excluded.accounttype,
               payeestatus = excluded.payeestatus, status = excluded.status, reviewstatus = 4,
               createdby = excluded.createdby, createddate = localtimestamp;
    end if;
    perform lms_aoepayee_audit(v_id, v_old, v_new, 1, v_userid);
    open v_cursor for select 'A & OE and IEC Payee details updated successfully' as "Message", v_id as "CURRENTPAYEEID";
end $$;

-- The edit view: the pending edit when there is one.
create or replace function geteditedaeocandiecpayeemasterbyid(v_payeeid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select p.payeeid as "PayeeId",
               case when e.payeeid is null then p.payeetitle else e.payeetitle end as "payeetitle",
               coalesce(e.payeename, p.payeename) as "PayeeName",
               case when e.payeeid is null then p.payeetype else e.payeetype end as "payeeType",
               coalesce(e.payeestatus, p.payeestatus)::text as "PayeeStatus",
               case when e.payeeid is null then p.mobilenumber else e.mobilenumber end as "MobileNumber",
               case when e.payeeid is null then p.emailid else e.emailid end as "EmailId",
               case when e.payeeid is null then p.pan else e.pan end as "PAN",
               case when e.payeeid is null then p.tan else e.tan end as "TAN",
               case when e.payeeid is null then p.gstin else e.gstin end as "GSTIN",
               case when e.payeeid is null then p.bankname else e.bankname end as "BankName",
               coalesce(e.accountnumber, p.accountnumber) as "AccountNumber",
               coalesce(e.ifsccode, p.ifsccode) as "IFSCCode",
               case when e.payeeid is null then p.otherpayeetype else e.otherpayeetype end as "OtherPayeeType",
               case when e.payeeid is null then p.jobcardnumber else e.jobcardnumber end as "JobCardNumber",
               case when e.payeeid is null then p.fathername else e.fathername end as "FatherName",
               case when e.payeeid is null then p.aadharnumber else e.aadharnumber end as "AadharNumber",
               p.reviewstatus as "ReviewStatus",
               case when e.payeeid is null then p.address else e.address end as "Address",
               case when e.payeeid is null then p.wardid else e.wardid end as "WardId",
               coalesce(e.status, p.status) as "Status", coalesce(e.accounttype, p.accounttype) as "AccountType"
        from aeoandiecpayeemaster p
        left join aeoandiecpayeemasteredited e on e.payeeid = p.payeeid and p.reviewstatus = 4
        where p.payeeid = v_payeeid and p.isdelete = 0;
end $$;

create or replace function lms_aoepayee_delete(p_payeeid int, p_userid int) returns text
language plpgsql as $$
declare
    v_status int;
begin
    select reviewstatus into v_status from aeoandiecpayeemaster where payeeid = p_payeeid and isdelete = 0;
    if v_status is null then
        return 'A & OE and IEC Payee not found';
    elsif v_status in (1, 3) then
        update aeoandiecpayeemaster set isdelete = 1, payeestatus = 0, reviewstatus = 8, requesttype = 3,
               updatedby = p_userid, updateddate = localtimestamp where payeeid = p_payeeid;
        delete from aeoandiecpayeemasteredited where payeeid = p_payeeid;
        insert into aeoandiecpayeeaudithistory (payeeid, fieldname, oldvalue, newvalue, action, createdby)
        values (p_payeeid, 'IsDelete', '0', '1', 2, p_userid);
        return 'A & OE and IEC Payee deleted successfully';
    elsif v_status = 7 then
        return 'A & OE and IEC Payee delete request is already pending';
    end if;
    update aeoandiecpayeemaster set reviewstatus = 7, requesttype = 3, updatedby = p_userid, updateddate = localtimestamp
     where payeeid = p_payeeid;
    return 'A & OE and IEC Payee delete request sent for approval';
end $$;

create or replace function deleteaeoandiecpayeebyid(v_payeeid int, v_userid int, iv_payeestatus int, v_message inout refcursor)
language plpgsql as $$
begin
    open v_message for select lms_aoepayee_delete(v_payeeid, v_userid) as "Message";
end $$;

create or replace function deletebulkaeoandiecpayeebyid(v_payeeid int, v_userid int, iv_payeestatus int,
    v_message inout refcursor)
language plpgsql as $$
begin
    open v_message for select lms_aoepayee_delete(v_payeeid, v_userid) as "Message";
end $$;

create or replace function lms_aoepayee_authorize(p_payeeid int, p_reviewstatus int, p_status int, p_userid int) returns int
language plpgsql as $$
declare
    v aeoandiecpayeemaster;
    e aeoandiecpayeemasteredited;
    v_next int;
begin
    select * into v from aeoandiecpayeemaster where payeeid = p_payeeid and isdelete = 0;
    if v.payeeid is null or (p_reviewstatus is not null and v.reviewstatus <> p_reviewstatus) then
        return 0;
    end if;
    v_next := lms_payee_nextreview(v.reviewstatus, p_status);
    if v_next is null then
        return 0;
    end if;
    select * into e from aeoandiecpayeemasteredited where payeeid = p_payeeid;
    if v_next = 5 and e.payeeid is not null then
        update aeoandiecpayeemaster
           set payeetitle = e.payeetitle, payeename = e.payeename, payeetype = e.payeetype, mobilenumber = e.mobilenumber,
               address = e.address, emailid = e.emailid, bankname = e.bankname, accountnumber = e.accountnumber,
               ifsccode = e.ifsccode, otherpayeetype = e.otherpayeetype, jobcardnumber = e.jobcardnumber,
               fathername = e.fathername, aadharnumber = e.aadharnumber, pan = e.pan, tan = e.tan, gstin = e.gstin,
               wardid = e.wardid, accounttype = e.accounttype, payeestatus = e.payeestatus, status = e.status
         where payeeid = p_payeeid;
    end if;
    update aeoandiecpayeemaster
       set reviewstatus = v_next,
           isdelete = case when v_next = 8 then 1 else isdelete end,
           payeestatus = case when v_next = 8 then 0 else payeestatus end,
           updatedby = p_userid, updateddate = localtimestamp
     where payeeid = p_payeeid;
    if v_next in (5, 6) then
        delete from aeoandiecpayeemasteredited where payeeid = p_payeeid;
    end if;
    if v_next = 8 then
        insert into aeoandiecpayeeaudithistory (payeeid, fieldname, oldvalue, newvalue, action, createdby)
        values (p_payeeid, 'IsDelete', '0', '1', 2, p_userid);
    end if;
    return 1;
end $$;

create or replace function bulkaoeandiecpayeeauthorize(v_payeeid int, v_reviewstatus int, v_status int, v_userid int,
    v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select lms_aoepayee_authorize(v_payeeid, v_reviewstatus, v_status, v_userid) as "Result";
end $$;

create or replace function bulkaoeandiecpayeeauthorize(v_payeeid int, v_status int, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select lms_aoepayee_authorize(v_payeeid, null, v_status, v_userid) as "Result";
end $$;

create or replace function checkaeopayeeduplicatedata(v_payeeid int, v_accountnumber text, v_ifsccode text, v_userid text,
    v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select p.payeeid as "PayeeId"
        from aeoandiecpayeemaster p
        where p.isdelete = 0 and p.payeeid <> coalesce(v_payeeid, 0) and p.accountnumber = v_accountnumber
          and (p.ifsccode = v_ifsccode or lms_encrypt(p.ifsccode) = v_ifsccode)
          and lms_benef_usercustomer(lms_int(v_userid), p.customerid);
end $$;

create or replace function getcreatednupateddateofaeoandiecpayeemaster(v_payeeid int, v_cursor inout refcursor,
    v_cursor2 inout refcursor default null)
language plpgsql as $$
begin
    open v_cursor for
        select u.firstname as "FirstName", u.lastname as "LastName", to_char(p.createddate, 'DD-MM-YYYY HH12:MI AM') as "CreatedDate"
        from aeoandiecpayeemaster p join usermaster u on u.userid = p.createdby where p.payeeid = v_payeeid;
    open v_cursor2 for
        select u.firstname as "FirstName", u.lastname as "LastName", to_char(p.updateddate, 'DD-MM-YYYY HH12:MI AM') as "UpdatedDate"
        from aeoandiecpayeemaster p join usermaster u on u.userid = p.updatedby
        where p.payeeid = v_payeeid and p.updateddate is not null;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Payee file uploads (GetAndInsertImportFilePayeeData, GetAndInsertImportFileData of AOE/IEC):
-- importdetails row, the file's rows in tblvalidatepayee / tblvalidateaeoandiecpayee, validation,
-- the valid rows as payees (plain until the code encrypts them) waiting for the file's approval.
-- ---------------------------------------------------------------------------------------------
create or replace function payeeinsertimportdetails(v_filename text, v_importedby int, v_originalfilename text,
    v_mastername text, v_payeetype text, v_importid inout refcursor)
language plpgsql as $$
declare
    v_id int;
begin
    insert into importdetails (filename, originalfilename, mastername, importedby, payeetype)
    values (v_filename, v_originalfilename, v_mastername, v_importedby, v_payeetype)
    returning importid into v_id;
    open v_importid for select v_id as "currentId";
end $$;

create or replace function aeoandiecpayeeinsertimportdetails(v_filename text, v_importedby int, v_originalfilename text,
    v_mastername text, v_importid inout refcursor)
language plpgsql as $$
declare
    v_id int;
begin
    insert into importdetails (filename, originalfilename, mastername, importedby)
    values (v_filename, v_originalfilename, v_mastername, v_importedby)
    returning importid into v_id;
    open v_importid for select v_id as "currentId";
end $$;

create or replace function sp_vendor_payee(p_fileid int, p_payeetitle text, p_payeename text, p_emailid text,
    p_mobilenumber text, p_address text, p_bankname text, p_bankaccountnumber text, p_ifsccode text, p_pan text,
    p_tan text, p_gstin text, p_decryptaccountnumber text, p_status int) returns void
language sql as $$
    insert into tblvalidatepayee (fileid, uploadtype, payeetitle, payeename, emailid, mobilenumber, address, bankname,
        bankaccountnumber, ifsccode, pan, tan, gstin, decryptaccountnumber, status)
    values (p_fileid, 'Vendor', p_payeetitle, p_payeename, p_emailid, p_mobilenumber, p_address, p_bankname,
        p_bankaccountnumber, p_ifsccode, p_pan, p_tan, p_gstin, p_decryptaccountnumber, coalesce(p_status, 0))
$$;

create or replace function sp_beni_payee(p_fileid int, p_payeetitle text, p_payeename text, p_emailid text,
    p_mobilenumber text, p_address text, p_bankname text, p_bankaccountnumber text, p_ifsccode text,
    p_aadharnumber text, p_jobcardnumber text, p_ward text, p_decryptaccountnumber text, p_status int) returns void
language sql as $$
    insert into tblvalidatepayee (fileid, uploadtype, payeetitle, payeename, emailid, mobilenumber, address, bankname,
        bankaccountnumber, ifsccode, aadharnumber, jobcardnumber, ward, decryptaccountnumber, status)
    values (p_fileid, 'Beni', p_payeetitle, p_payeename, p_emailid, p_mobilenumber, p_address, p_bankname,
        p_bankaccountnumber, p_ifsccode, p_aadharnumber, p_jobcardnumber, p_ward, p_decryptaccountnumber, coalesce(p_status, 0))
$$;

create or replace function sp_shg_payee(p_fileid int, p_payeetitle text, p_payeename text, p_emailid text,
    p_mobilenumber text, p_address text, p_bankname text, p_bankaccountnumber text, p_ifsccode text,
    p_aadharnumber text, p_decryptaccountnumber text, p_status int) returns void
language sql as $$
    insert into tblvalidatepayee (fileid, uploadtype, payeetitle, payeename, emailid, mobilenumber, address, bankname,
        bankaccountnumber, ifsccode, aadharnumber, decryptaccountnumber, status)
    values (p_fileid, 'SHG', p_payeetitle, p_payeename, p_emailid, p_mobilenumber, p_address, p_bankname,
        p_bankaccountnumber, p_ifsccode, p_aadharnumber, p_decryptaccountnumber, coalesce(p_status, 0))
$$;

create or replace function sp_bulk_aoe_payee(p_fileid int, p_payeetitle text, p_payeename text, p_payeetype text,
    p_emailid text, p_mobilenumber text, p_address text, p_bankname text, p_bankaccountnumber text, p_ifsccode text,
    p_aadhaarnumber text, p_otherpayeetype text, p_jobcardnumber text, p_decryptaccountnumber text, p_status int)
returns void language sql as $$
    insert into tblvalidateaeoandiecpayee (fileid, payeetitle, payeename, payeetype, emailid, mobilenumber, address,
        bankname, bankaccountnumber, ifsccode, aadharnumber, otherpayeetype, jobcardnumber, decryptaccountnumber, status)
    values (p_fileid, p_payeetitle, p_payeename, p_payeetype, p_emailid, p_mobilenumber, p_address, p_bankname,
        p_bankaccountnumber, p_ifsccode, p_aadhaarnumber, p_otherpayeetype, p_jobcardnumber, p_decryptaccountnumber,
        coalesce(p_status, 0))
$$;

-- The errors of one uploaded row (null when valid): the checks the single save makes.
create or replace function lms_payee_rowerror(p_name text, p_account text, p_ifsc text, p_mobile text, p_email text,
    p_duplicate boolean, p_infile int) returns text
language plpgsql immutable as $$
declare
    e text[] := '{}';
begin
    if coalesce(trim(p_name), '') = '' then e := e || 'Payee Name is required'::text;
    elsif length(trim(p_name)) > 100 or trim(p_name) !~ '^[A-Za-z0-9 .]+$' then e := e || 'Please provide a valid Payee Name'::text; end if;
    if coalesce(trim(p_account), '') = '' then e := e || 'Bank Account Number is required'::text;
    elsif trim(p_account) !~ '^[A-Za-z0-9]{1,20}$' then e := e || 'Please provide a valid Bank Account Number'::text;
    elsif p_duplicate then e := e || 'Bank Account Number already exists'::text;
    elsif p_infile > 1 then e := e || 'Bank Account Number is repeated in the file'::text; end if;
    if coalesce(trim(p_ifsc), '') = '' then e := e || 'IFSC Code is required'::text;
    elsif upper(trim(p_ifsc)) !~ '^[A-Z]{4}0[A-Z0-9]{6}$' then e := e || 'Please provide a valid IFSC Code'::text; end if;
    if coalesce(trim(p_mobile), '') <> '' and trim(p_mobile) !~ '^[0-9]{10}$' then
        e := e || 'Please provide a valid Mobile Number'::text;
    end if;
    if coalesce(trim(p_email), '') <> '' and trim(p_email) !~ '^[^@ ]+@[^@ ]+\.[^@ ]+$' then
        e := e || 'Please provide a valid Email Id'::text;
    end if;
    return nullif(array_to_string(e, ', '), '');
end $$;

create or replace function validateuploadpayee(p_userid int, p_importid int, p_errorfilename text) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
    v_total int;
    v_failed int;
    v_type text;
begin
    update tblvalidatepayee t
       set errormessage = lms_payee_rowerror(t.payeename, t.bankaccountnumber, t.ifsccode, t.mobilenumber, t.emailid,
               exists (select 1 from payeemaster p where p.isdelete = 0
                       and p.accountnumber in (t.decryptaccountnumber, trim(t.bankaccountnumber))),
               (select count(*) from tblvalidatepayee o where o.fileid = t.fileid
                       and trim(o.bankaccountnumber) = trim(t.bankaccountnumber))::int)
     where t.fileid = p_importid;
    update tblvalidatepayee set status = case when errormessage is null then 1 else 2 end where fileid = p_importid;
    select count(*), count(*) filter (where status = 2) into v_total, v_failed from tblvalidatepayee where fileid = p_importid;
    if v_failed = 0 then
        select payeetype into v_type from importdetails where importid = p_importid;
        insert into payeemaster (payeetitle, payeename, payeetype, mobilenumber, address, emailid, bankname, accountnumber,
            ifsccode, aadharnumber, pan, tan, gstin, jobcardnumber, wardid, payeestatus, reviewstatus, requesttype,
            customerid, importid, createdby)
        select nullif(trim(t.payeetitle), ''), trim(t.payeename),
               coalesce(v_type, case t.uploadtype when 'Beni' then 'Beneficiary' else t.uploadtype end),
               nullif(trim(t.mobilenumber), ''), nullif(trim(t.address), ''), nullif(trim(t.emailid), ''),
               nullif(trim(t.bankname), ''), trim(t.bankaccountnumber), upper(trim(t.ifsccode)),
               nullif(trim(t.aadharnumber), ''), nullif(trim(t.pan), ''), nullif(trim(t.tan), ''), nullif(trim(t.gstin), ''),
               nullif(trim(t.jobcardnumber), ''), nullif(trim(t.ward), ''), 1, 1, 1, lms_usercustomer(p_userid),
               p_importid, p_userid
        from tblvalidatepayee t where t.fileid = p_importid order by t.id;
        insert into payeemasteredited (payeeid, payeetitle, payeename, payeetype, mobilenumber, address, emailid, bankname,
            accountnumber, ifsccode, aadharnumber, pan, tan, gstin, jobcardnumber, wardid, payeestatus, status,
            reviewstatus, importid, createdby)
        select payeeid, payeetitle, payeename, payeetype, mobilenumber, address, emailid, bankname, accountnumber, ifsccode,
               aadharnumber, pan, tan, gstin, jobcardnumber, wardid, payeestatus, status, reviewstatus, importid, createdby
        from payeemaster where importid = p_importid
        on conflict (payeeid) do nothing;
        insert into payeeaudithistory (payeeid, fieldname, oldvalue, newvalue, action, createdby)
        select payeeid, 'ImportId', '', p_importid::text, 4, p_userid from payeemaster where importid = p_importid;
    end if;
    update importdetails
       set totalcount = v_total, successcount = v_total - v_failed, failcount = v_failed,
           failuredetail = case when v_failed > 0 then p_errorfilename else failuredetail end,
           status = case when v_failed > 0 then 'Failed' else 'Pending Approval' end,
           updatedby = p_userid, updateddate = localtimestamp
     where importid = p_importid;
    open c for
        select n as srno, errormessage
        from (select row_number() over (order by id) as n, errormessage from tblvalidatepayee where fileid = p_importid) x
        where errormessage is not null order by n;
    return next c;
end $$;

create or replace function validateuploadaeoandiecpayee(p_userid int, p_importid int, p_errorfilename text)
returns setof refcursor language plpgsql as $$
declare
    c refcursor;
    v_total int;
    v_failed int;
begin
    update tblvalidateaeoandiecpayee t
       set errormessage = concat_ws(', ', lms_payee_rowerror(t.payeename, t.bankaccountnumber, t.ifsccode, t.mobilenumber,
               t.emailid,
               exists (select 1 from aeoandiecpayeemaster p where p.isdelete = 0
                       and p.accountnumber in (t.decryptaccountnumber, trim(t.bankaccountnumber))),
               (select count(*) from tblvalidateaeoandiecpayee o where o.fileid = t.fileid
                       and trim(o.bankaccountnumber) = trim(t.bankaccountnumber))::int),
               case when coalesce(trim(t.payeetype), '') = '' then 'Payee Type is required' end)
     where t.fileid = p_importid;
    update tblvalidateaeoandiecpayee set errormessage = nullif(errormessage, ''), status = case when coalesce(errormessage, '') = '' then 1 else 2 end
     where fileid = p_importid;
    select count(*), count(*) filter (where status = 2) into v_total, v_failed from tblvalidateaeoandiecpayee where fileid = p_importid;
    if v_failed = 0 then
        insert into aeoandiecpayeemaster (payeetitle, payeename, payeetype, mobilenumber, address, emailid, bankname,
            accountnumber, ifsccode, otherpayeetype, jobcardnumber, aadharnumber, payeestatus, reviewstatus, requesttype,
            customerid, fileid, createdby)
        select nullif(trim(t.payeetitle), ''), trim(t.payeename), trim(t.payeetype), nullif(trim(t.mobilenumber), ''),
               nullif(trim(t.address), ''), nullif(trim(t.emailid), ''), nullif(trim(t.bankname), ''),
               trim(t.bankaccountnumber), upper(trim(t.ifsccode)), t.otherpayeetype, nullif(trim(t.jobcardnumber), ''),
               nullif(trim(t.aadharnumber), ''), 1, 1, 1, lms_usercustomer(p_userid), p_importid, p_userid
        from tblvalidateaeoandiecpayee t where t.fileid = p_importid order by t.id;
        insert into aeoandiecpayeeaudithistory (payeeid, fieldname, oldvalue, newvalue, action, createdby)
        select payeeid, 'FileId', '', p_importid::text, 4, p_userid from aeoandiecpayeemaster where fileid = p_importid;
    end if;
    update importdetails
       set totalcount = v_total, successcount = v_total - v_failed, failcount = v_failed,
           failuredetail = case when v_failed > 0 then p_errorfilename else failuredetail end,
           status = case when v_failed > 0 then 'Failed' else 'Pending Approval' end,
           updatedby = p_userid, updateddate = localtimestamp
     where importid = p_importid;
    open c for
        select n as srno, errormessage
        from (select row_number() over (order by id) as n, errormessage from tblvalidateaeoandiecpayee where fileid = p_importid) x
        where errormessage is not null order by n;
    return next c;
end $$;

-- The counts and error file of an upload refused before loading (invalid account numbers).
create or replace function updateuploadpayeeerrordetails(p_totalrecords int, p_successrecords int, p_failedrecords int,
    p_failedfilepath text, p_importid int) returns int
language plpgsql as $$
declare
    n int;
begin
    update importdetails
       set totalcount = p_totalrecords, successcount = p_successrecords, failcount = p_failedrecords,
           failuredetail = p_failedfilepath, status = 'Failed', updateddate = localtimestamp
     where importid = p_importid;
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function updateupload_aeoandiec_payeeerrordetails(p_totalrecords int, p_successrecords int,
    p_failedrecords int, p_failedfilepath text, p_importid int) returns int
language sql as $$
    select updateuploadpayeeerrordetails(p_totalrecords, p_successrecords, p_failedrecords, p_failedfilepath, p_importid)
$$;

-- The uploads of one master that the user sees (its customer's), newest first, a page of them.
create or replace function lms_payee_imports(p_mastername text, p_userid int, p_importid int)
returns table (importid int, filename varchar, originalfilename varchar, importeddate timestamp, importedby int,
               username text, totalcount int, successcount int, failcount int, failuredetail text, status varchar,
               payeetype varchar)
language plpgsql stable as $$
begin
    return query
    select i.importid, i.filename, i.originalfilename, i.importeddate, i.importedby,
           coalesce(nullif(u.firstname, ''), lms_encrypt('-')) || ' ' || coalesce(nullif(u.lastname, ''), lms_encrypt('-')),
           i.totalcount, i.successcount, i.failcount, i.failuredetail, i.status, i.payeetype
    from importdetails i left join usermaster u on u.userid = i.importedby
    where i.mastername = p_mastername and (coalesce(p_importid, 0) = 0 or i.importid = p_importid)
      and lms_benef_usercustomer(p_userid, lms_usercustomer(i.importedby));
end $$;

create or replace function getimportfiledatapayee(p_userid int, p_pageno int, p_pagesize int, p_importid int default 0,
    out p_totalnoofrecords int, out v_cursor refcursor)
language plpgsql as $$
begin
    select count(*) into p_totalnoofrecords from lms_payee_imports('PAYEE', p_userid, p_importid);
    open v_cursor for
        select importid as "IMPORTID", filename as "FILENAME", originalfilename as "ORIGINALFILENAME",
               to_char(importeddate, 'DD-MM-YYYY HH12:MI AM') as "IMPORTEDDATE", importedby as "IMPORTEDBY",
               username as "USERNAME", coalesce(totalcount, 0) as "TOTALRECORDS", coalesce(successcount, 0) as "SUCCESSRECORDS",
               coalesce(failcount, 0) as "FAILEDRECORDS", failuredetail as "FAILUREDETAIL", status as "STATUS",
               payeetype as "PAYEETYPE"
        from lms_payee_imports('PAYEE', p_userid, p_importid)
        order by importid desc
        offset greatest(coalesce(p_pageno, 1) - 1, 0) * coalesce(p_pagesize, 5) limit coalesce(p_pagesize, 5);
end $$;

create or replace function getimportfiledataaeoandiecpayee(p_userid int, p_pageno int, p_pagesize int,
    p_importid int default 0, out p_totalnoofrecords int, out v_cursor refcursor)
language plpgsql as $$
begin
    select count(*) into p_totalnoofrecords from lms_payee_imports('AEOANDIECPAYEE', p_userid, p_importid);
    open v_cursor for
        select importid as "IMPORTID", filename as "FILENAME", originalfilename as "ORIGINALFILENAME",
               to_char(importeddate, 'DD-MM-YYYY HH12:MI AM') as "IMPORTEDDATE", importedby as "IMPORTEDBY",
               username as "USERNAME", coalesce(totalcount, 0) as "TOTALRECORDS", coalesce(successcount, 0) as "SUCCESSRECORDS",
               coalesce(failcount, 0) as "FAILEDRECORDS", failuredetail as "FAILUREDETAIL", status as "STATUS"
        from lms_payee_imports('AEOANDIECPAYEE', p_userid, p_importid)
        order by importid desc
        offset greatest(coalesce(p_pageno, 1) - 1, 0) * coalesce(p_pagesize, 5) limit coalesce(p_pagesize, 5);
end $$;

-- The payees an upload made, a page of them.
create or replace function gettemplatefilepayeedata(p_userid int, p_pageno int, p_pagesize int, p_importid int,
    out p_totalnoofrecords int, out v_cursor refcursor)
language plpgsql as $$
begin
    select count(*) into p_totalnoofrecords from payeemaster where importid = p_importid;
    open v_cursor for
        select p.payeeid as "PAYEEID", p.payeetitle as "PAYEETITLE", p.payeename as "PAYEENAME", p.payeetype as "PAYEETYPE",
               p.emailid as "EmailId", p.mobilenumber as "MobileNumber", p.address as "Address", p.bankname as "BANKNAME",
               p.accountnumber as "BANKACCOUNTNUMBER", p.ifsccode as "IFSCCODE", p.aadharnumber as "AADHARNUMBER",
               p.jobcardnumber as "JOBCARDNUMBER", p.wardid as "WARD", p.pan as "PAN", p.tan as "TAN", p.gstin as "GSTIN",
               p.reviewstatus as "REVIEWSTATUS", lms_payee_statustext(p.reviewstatus) as "STATUS"
        from payeemaster p where p.importid = p_importid
        order by p.payeeid
        offset greatest(coalesce(p_pageno, 1) - 1, 0) * coalesce(p_pagesize, 5) limit coalesce(p_pagesize, 5);
end $$;

create or replace function gettemplatefileaeoandiecpayeeata(p_userid int, p_pageno int, p_pagesize int, p_importid int,
    out p_totalnoofrecords int, out v_cursor refcursor)
language plpgsql as $$
begin
    select count(*) into p_totalnoofrecords from aeoandiecpayeemaster where fileid = p_importid;
    open v_cursor for
        select p.payeeid as "PAYEEID", p.payeetitle as "PAYEETITLE", p.payeename as "PAYEENAME", p.payeetype as "PAYEETYPE",
               p.emailid as "EmailId", p.mobilenumber as "MobileNumber", p.address as "Address", p.bankname as "BANKNAME",
               p.accountnumber as "BANKACCOUNTNUMBER", p.ifsccode as "IFSCCODE", p.aadharnumber as "AADHARNUMBER",
               p.otherpayeetype as "OTHERPAYEETYPE", p.jobcardnumber as "JOBCARDNUMBER",
               p.reviewstatus as "REVIEWSTATUS", lms_payee_statustext(p.reviewstatus) as "STATUS"
        from aeoandiecpayeemaster p where p.fileid = p_importid
        order by p.payeeid
        offset greatest(coalesce(p_pageno, 1) - 1, 0) * coalesce(p_pagesize, 5) limit coalesce(p_pagesize, 5);
end $$;

-- The checker's answer to an upload: A approves every payee it made, R rejects them.
create or replace function lms_payee_approvalisyes(p_approval text) returns boolean
language sql immutable as $$
    select upper(trim(coalesce(p_approval, ''))) in ('A', 'APPROVE', 'APPROVED', 'Y', 'YES', 'TRUE', '1', '2')
$$;

create or replace function approvalpayeefiledata(p_userid int, p_importid int, p_approval text) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
    n int;
    v_yes boolean := lms_payee_approvalisyes(p_approval);
begin
    update payeemaster set reviewstatus = case when v_yes then 2 else 3 end, updatedby = p_userid, updateddate = localtimestamp
     where importid = p_importid and reviewstatus = 1 and isdelete = 0;
    get diagnostics n = row_count;
    delete from payeemasteredited e using payeemaster p where p.payeeid = e.payeeid and p.importid = p_importid;
    update importdetails set status = case when v_yes then 'Approved' else 'Rejected' end, validatedby = p_userid,
           validateddate = localtimestamp
     where importid = p_importid and n > 0;
    open c for select case when n = 0 then 'No payee of this file waits for approval'
                           when v_yes then 'File approved successfully' else 'File rejected successfully' end as "Message",
                      n as "Count";
    return next c;
end $$;

create or replace function approvalaeoandiecpayeefiledata(p_userid int, p_importid int, p_approval text)
returns setof refcursor language plpgsql as $$
declare
    c refcursor;
    n int;
    v_yes boolean := lms_payee_approvalisyes(p_approval);
begin
    update aeoandiecpayeemaster set reviewstatus = case when v_yes then 2 else 3 end, updatedby = p_userid,
           updateddate = localtimestamp
     where fileid = p_importid and reviewstatus = 1 and isdelete = 0;
    get diagnostics n = row_count;
    update importdetails set status = case when v_yes then 'Approved' else 'Rejected' end, validatedby = p_userid,
           validateddate = localtimestamp
     where importid = p_importid and n > 0;
    open c for select case when n = 0 then 'No payee of this file waits for approval'
                           when v_yes then 'File approved successfully' else 'File rejected successfully' end as "Message",
                      n as "Count";
    return next c;
end $$;
