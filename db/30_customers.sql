-- Customers (api/CustomerMasterApi): branches, customers, their audit, DSC signatories and files.
--
-- Maker-checker: reviewstatus 1 add pending, 2 add approved, 3 add rejected, 4 edit pending,
-- 5 edit approved, 6 edit rejected, 7 delete pending, 8 delete approved, 9 delete rejected
-- (the same codes as usermaster). status 1 active, 2 pending, 0 inactive.
-- Identifiers travel AES-encrypted (clsEncr.EncryptStringAES); the code decrypts them before it
-- calls, so the database holds plain values here: the code encrypts none of them with clsEncr.Encrypt.

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------
-- Branches of the bank. No job saves them here: they are seeded. Users and accounts read them.
create table if not exists branchmaster (
    branchid          serial primary key,
    correspondentbank varchar(100),
    bankname          varchar(100) not null,
    branchname        varchar(100) not null unique,
    branchcode        varchar(20) not null unique,
    biccode           varchar(20),
    ifsccode          varchar(11) not null unique,
    micrcode          varchar(9),
    solid             varchar(10),
    address1          varchar(200),
    address2          varchar(200),
    countryid         int,
    stateid           int,
    cityid            int,
    district          varchar(100),
    isrtgsenable      int not null default 1,
    status            int not null default 1,
    reviewstatus      int not null default 2,
    isdelete          int not null default 0,
    createdby         int,
    createddate       timestamp not null default localtimestamp,
    updatedby         int,
    updateddate       timestamp
);

insert into branchmaster (branchid, correspondentbank, bankname, branchname, branchcode, biccode, ifsccode,
                          micrcode, solid, address1, countryid, stateid, cityid, district, createdby)
values
    (1, 'LMS Bank', 'LMS Bank', 'Mumbai Main', '0001', 'LMSBINBB', 'LMSB0000001', '400240001', '0001',
     'Fort, Mumbai', 1, 1, 1, 'Mumbai', 1),
    (2, 'LMS Bank', 'LMS Bank', 'Pune Camp', '0002', 'LMSBINBB', 'LMSB0000002', '411240002', '0002',
     'Camp, Pune', 1, 1, 2, 'Pune', 1),
    (3, 'LMS Bank', 'LMS Bank', 'Ahmedabad CG Road', '0003', 'LMSBINBB', 'LMSB0000003', '380240003', '0003',
     'CG Road, Ahmedabad', 1, 2, 4, 'Ahmedabad', 1),
    (4, 'LMS Bank', 'LMS Bank', 'Bengaluru MG Road', '0004', 'LMSBINBB', 'LMSB0000004', '560240004', '0004',
     'MG Road, Bengaluru', 1, 3, 6, 'Bengaluru Urban', 1)
on conflict do nothing;
select setval('branchmaster_branchid_seq', greatest((select max(branchid) from branchmaster), 1));

create table if not exists customermaster (
    custpkid                 serial primary key,
    customerid               varchar(20),
    customertype             varchar(10),           -- DBT or REAT
    branchname               varchar(100),
    customername             varchar(200) not null,
    gstin                    varchar(20),
    contactperson            varchar(100),
    corporationcode          varchar(20),
    dateofestablishment      date,
    email                    varchar(200),
    mobilenumber             varchar(20),
    address1                 varchar(200),
    address2                 varchar(200),
    countryid                int,
    stateid                  int,
    cityid                   int,
    pincode                  varchar(10),
    description              varchar(500),
    status                   int not null default 2,
    reviewstatus             int not null default 1,
    isdelete                 int not null default 0,
    reasonnarration          varchar(500),
    sweepexecutionapproval   int not null default 0,
    funddisbursementapproval int not null default 0,
    -- DSC enrolment (mandate) data
    uniquemessageid          varchar(50),
    messagedatetime          timestamp,
    schemecode               varchar(50),
    intiatingpartyname       varchar(200),
    intiatingpartyid         varchar(50),
    processid                varchar(50),
    transactiontype          varchar(20),
    accountnumber            varchar(40),
    accountholdername        varchar(200),
    accounttype              varchar(20),
    financialinstitution     varchar(200),
    ifsccode                 varchar(11),
    numberofsignatories      int not null default 0,
    purposeofenrollment      varchar(100),
    mandateid                varchar(50),
    memfld                   varchar(200),
    schemeheadid             int,
    dbtmissionschemecode     varchar(50),
    modeltype                varchar(5),
    transactionprocess       int not null default 1,
    isotpenabled             int not null default 0,
    isdscenabled             int not null default 0,
    bodtime                  varchar(5),
    eodtime                  varchar(5),
    customertranstype        int not null default 0,
    createdby                int,
    createddate              timestamp not null default localtimestamp,
    updatedby                int,
    updateddate              timestamp
);
create index if not exists customermaster_customerid_idx on customermaster (customerid);
create index if not exists customermaster_corporationcode_idx on customermaster (upper(corporationcode));

-- One row a changed field; action 0 add, 1 edit, 2 delete.
create table if not exists customeraudit (
    id          serial primary key,
    custpkid    int not null references customermaster (custpkid),
    fieldname   varchar(100) not null,
    oldvalue    text,
    newvalue    text,
    action      int not null,
    createdby   int,
    createddate timestamp not null default localtimestamp
);
create index if not exists customeraudit_custpkid_idx on customeraudit (custpkid, id);


-- DSC signatories of a customer (SaveDscDetails). addcanc 'Add' or 'Canc'; dscstatus follows the
-- enrolment file of the customer.
create table if not exists dscsignatories (
    dscsignatoriesid      bigserial primary key,
    custpkid              int not null references customermaster (custpkid),
    startdate             date,
    enddate               date,
    partyname             varchar(200),
    certificatenumber     varchar(100),
    certificateissuer     varchar(500),
    certificatethumbprint varchar(100),
    aadharnumber          varchar(20),
    pannumber             varchar(20),
    designation           varchar(100),
    department            varchar(100),
    subdepartment         varchar(100),
    streetname            varchar(200),
    buildingnumber        varchar(50),
    postalcode            varchar(10),
    townname              varchar(100),
    districtcensuscode    varchar(10),
    statecensuscode       varchar(10),
    phonenumber           varchar(20),
    mobilenumber          varchar(20),
    emailaddress          varchar(200),
    minamtdbttran         bigint not null default 0,
    maxamtdbttran         bigint not null default 0,
    addcanc               varchar(10) not null default 'Add',
    approvalstatus        varchar(20),
    reviewstatus          int not null default 1,
    isdelete              int not null default 0,
    createddate           timestamp not null default localtimestamp,
    updateddate           timestamp
);
create index if not exists dscsignatories_custpkid_idx on dscsignatories (custpkid);

-- Files handed to the outside (SFTP) by module: DSC enrolment requests and others
-- (InsertIntoSftpFileRegister). status is the workflow stage of the file.
create table if not exists sftpfileregister (
    fileid            bigserial primary key,
    filename          varchar(200),
    filetype          varchar(50) not null,
    affectedids       text,
    batchid           varchar(100),
    filestoragepath   varchar(500),
    sftpfilepath      varchar(500),
    customerid        int,
    status            varchar(50),
    messageid         varchar(100),
    mivivoxmlfilepath varchar(500),
    createddate       timestamp not null default localtimestamp,
    updateddate       timestamp
);
create index if not exists sftpfileregister_type_idx on sftpfileregister (filetype, customerid);

-- ---------------------------------------------------------------------------------------------
-- Helpers (not called by the code)
-- ---------------------------------------------------------------------------------------------
-- A date the code hands over as text: yyyy-MM-dd (the browser's date field) or dd-MM-yyyy.
create or replace function lms_todate(p text) returns date
language sql immutable as $$
    select case when p is null or btrim(p) = '' then null
                when p ~ '^\d{2}-\d{2}-\d{4}' then to_date(substr(p, 1, 10), 'DD-MM-YYYY')
                else substr(p, 1, 10)::date end
$$;

-- The name shown for a user id: the plain user name (first and last names are stored encrypted).
create or replace function lms_username(p_userid int) returns text
language sql stable as $$
    select u.username from usermaster u where u.userid = p_userid
$$;

create or replace function lms_customerrequesttype(p_reviewstatus int) returns text
language sql immutable as $$
    select case when p_reviewstatus in (1, 2, 3) then 'Add'
                when p_reviewstatus in (4, 5, 6) then 'Edit'
                when p_reviewstatus in (7, 8, 9) then 'Delete' else '' end
$$;

create or replace function lms_customerstatus(p_status int, p_reviewstatus int) returns text
language sql immutable as $$
    select case when p_reviewstatus in (1, 4, 7) then 'Pending'
                when p_reviewstatus in (3, 6, 9) then 'Rejected'
                when p_status = 1 then 'Active' else 'Inactive' end
$$;

-- The DSC state of a customer: its latest enrolment file's stage, else whether signatories exist.
create or replace function lms_customerdscstatus(p_custpkid int) returns table (dscstatus text, reviewstatus int)
language plpgsql stable as $$
begin
    return query
    select coalesce((select f.status::text from sftpfileregister f
                     where f.filetype = 'DSCEnroll' and f.customerid = p_custpkid
                     order by f.fileid desc limit 1),
                    case when exists (select 1 from dscsignatories d where d.custpkid = p_custpkid and d.isdelete = 0)
                         then 'Saved' else 'Not Enrolled' end),
           (select max(d.reviewstatus) from dscsignatories d where d.custpkid = p_custpkid and d.isdelete = 0);
end $$;

-- Writes one audit row a field whose value changed.
create or replace function lms_customeraudit(p_custpkid int, p_action int, p_userid int,
                                             p_old customermaster, p_new customermaster) returns void
language plpgsql as $$
declare
    f text;
    o text;
    n text;
begin
    foreach f in array array['customerid', 'customertype', 'branchname', 'customername', 'gstin',
                             'contactperson', 'corporationcode', 'dateofestablishment', 'email',
                             'mobilenumber', 'address1', 'address2', 'countryid', 'stateid', 'cityid',
                             'pincode', 'description', 'status', 'modeltype', 'schemeheadid',
                             'ifsccode', 'accountnumber', 'numberofsignatories', 'isotpenabled',
                             'isdscenabled', 'bodtime', 'eodtime'] loop
        o := case when p_old is null then null else to_jsonb(p_old) ->> f end;
        n := case when p_new is null then null else to_jsonb(p_new) ->> f end;
        if o is distinct from n then
            insert into customeraudit (custpkid, fieldname, oldvalue, newvalue, action, createdby)
            values (p_custpkid, f, o, n, p_action, p_userid);
        end if;
    end loop;
end $$;

-- Applies a checker's decision (reviewstatus 2, 3, 5, 6, 8, 9) to a customer.
create or replace function lms_customerreview(p_custpkid int, p_reviewstatus int, p_userid int) returns void
language plpgsql as $$
declare
    old customermaster;
    new customermaster;
begin
    select * into old from customermaster where custpkid = p_custpkid;
    update customermaster
       set reviewstatus = p_reviewstatus,
           status = case when p_reviewstatus in (2, 5, 9) then 1
                         when p_reviewstatus in (3, 8) then 0
                         when p_reviewstatus = 6 then case when status = 2 then 1 else status end
                         else status end,
           isdelete = case when p_reviewstatus = 8 then 1 else isdelete end,
           updatedby = p_userid, updateddate = localtimestamp
     where custpkid = p_custpkid
    returning * into new;
    perform lms_customeraudit(p_custpkid, case when p_reviewstatus = 8 then 2 else 1 end, p_userid, old, new);
end $$;

-- ---------------------------------------------------------------------------------------------
-- Save, list and view
-- ---------------------------------------------------------------------------------------------
-- The review state that a save with status p_status leaves (SaveCustomerMasterDetails sends no
-- review code, only the status): 2 (pending) sends an addition or an edit to the checker; on a
-- record the checker holds, 1 approves (or rejects a deletion) and 0 rejects (or approves a deletion).
create or replace function lms_customernextreview(p_old int, p_status int) returns int
language sql immutable as $$
    select case when p_old is null then case p_status when 2 then 1 when 1 then 2 else 3 end
                when p_status = 2 then case when p_old in (1, 3) then 1 else 4 end
                when p_old = 1 then case when p_status = 1 then 2 else 3 end
                when p_old = 4 then case when p_status = 1 then 5 else 6 end
                when p_old = 7 then case when p_status = 1 then 9 else 8 end
                else 5 end
$$;

-- SaveCustomerMasterDetails: inserts (v_custpkid 0 or null) or updates the customer; the status the
-- caller sends decides the review step (lms_customernextreview; the caller's v_reviewstatus is a
-- fixed 10, other than 2, 3, 5, 6, 8, 9 where it is a checker's decision). Answers currentId.
create or replace function insertupdatecustomermaster(
    v_custpkid int, v_customerid text, v_branchname text, v_customername text, v_gstin text,
    v_contactperson text, v_corporationcode text, v_dateofeshtablishment text, v_email text,
    v_mobile text, v_address1 text, v_address2 text, v_countryid int, v_stateid int, v_cityid int,
    v_pincode text, v_description text, v_createdby text, v_updtedby text, v_isactive int,
    v_reviewstatus int, v_loggedinuser int, v_sweepexecutionapproval int,
    v_funddisbursementapproval int, v_message inout refcursor)
language plpgsql as $$
declare
    v_id int := nullif(v_custpkid, 0);
    v_review int;
    old customermaster;
    new customermaster;
begin
    if v_id is not null and v_reviewstatus in (2, 3, 5, 6, 8, 9) then
        perform lms_customerreview(v_id, v_reviewstatus, v_loggedinuser);
    elsif v_id is null then
        insert into customermaster (customerid, branchname, customername, gstin, contactperson,
               corporationcode, dateofestablishment, email, mobilenumber, address1, address2,
               countryid, stateid, cityid, pincode, description, status, reviewstatus,
               sweepexecutionapproval, funddisbursementapproval, messagedatetime, createdby)
        values (v_customerid, v_branchname, v_customername, v_gstin, v_contactperson,
               v_corporationcode, lms_todate(v_dateofeshtablishment), v_email, v_mobile, v_address1,
               v_address2, v_countryid, v_stateid, v_cityid, v_pincode, v_description,
               coalesce(v_isactive, 2), lms_customernextreview(null, coalesce(v_isactive, 2)),
               coalesce(v_sweepexecutionapproval, 0), coalesce(v_funddisbursementapproval, 0),
               localtimestamp, v_loggedinuser)
        returning * into new;
        v_id := new.custpkid;
        perform lms_customeraudit(v_id, 0, v_loggedinuser, null, new);
    else
        select * into old from customermaster where custpkid = v_id;
        v_review := lms_customernextreview(old.reviewstatus, coalesce(v_isactive, old.status));
        update customermaster
           set customerid = v_customerid, branchname = v_branchname, customername = v_customername,
               gstin = v_gstin, contactperson = v_contactperson, corporationcode = v_corporationcode,
               dateofestablishment = lms_todate(v_dateofeshtablishment), email = v_email,
               mobilenumber = v_mobile, address1 = v_address1, address2 = v_address2,
               countryid = v_countryid, stateid = v_stateid, cityid = v_cityid, pincode = v_pincode,
               description = v_description,
               status = case when v_review = 9 then 1 when v_review = 6 then 1
                             else coalesce(v_isactive, status) end,
               reviewstatus = v_review,
               isdelete = case when v_review = 8 then 1 else isdelete end,
               sweepexecutionapproval = coalesce(v_sweepexecutionapproval, sweepexecutionapproval),
               funddisbursementapproval = coalesce(v_funddisbursementapproval, funddisbursementapproval),
               updatedby = v_loggedinuser, updateddate = localtimestamp
         where custpkid = v_id
        returning * into new;
        perform lms_customeraudit(v_id, case when v_review = 8 then 2 else 1 end, v_loggedinuser, old, new);
    end if;
    open v_message for select v_id as "currentId";
end $$;

-- A row with the message when another customer already has this customer id or GSTIN; none else.
create or replace function checkcustomergstandid(v_custpkid int, v_customerid text, v_gstin text,
                                                 v_message inout refcursor)
language plpgsql as $$
begin
    open v_message for
        select case when c.customerid = v_customerid then 'Customer Id already exists.'
                    else 'GST Number already exists.' end as "message"
        from customermaster c
        where c.custpkid <> coalesce(v_custpkid, 0) and c.isdelete = 0
          and (c.customerid = v_customerid or upper(c.gstin) = upper(v_gstin))
        order by (c.customerid = v_customerid) desc
        limit 1;
end $$;

-- SaveCustomerMasterDetailsGlms: the customer with its DSC enrolment data. v_reviewstatus as the
-- caller sends it: 0/1 (or none) a maker's save (add or edit pending, status from v_isactive,
-- 2 = pending), 2, 3, 5, 6, 8, 9 a checker's decision.
create or replace function savecustomermasterdetailsglms(
    v_custpkid int, v_customertype text, v_customerid text, v_branchname text, v_customername text,
    v_gstin text, v_contactperson text, v_corporationcode text, v_dateofeshtablishment text,
    v_description text, v_createdby text, v_updtedby text, v_isactive int, v_reviewstatus int,
    v_loggedinuser int, v_uniquemessageid text, v_messagedatetime text, v_intiatingpartyname text,
    v_intiatingpartyid text, v_processid text, v_transactiontype text, v_accountnumber text,
    v_accountholdername text, v_accounttype text, v_financialinstitution text, v_ifsccode text,
    v_numberofsignatories int, v_purposeenrl text, v_mandateid text, v_memfld text,
    v_countryid int, v_stateid int, v_cityid int, v_schemeheadid int, v_dbtmissionschemecode text,
    v_modeltype int, v_transactionprocess int, v_enableotp int, v_enabledsc int, v_bodtime text,
    v_eodtime text, v_customertranstype int, v_message inout refcursor)
language plpgsql as $$
declare
    v_id int := nullif(v_custpkid, 0);
    v_msgtime timestamp := case when v_messagedatetime is null or v_messagedatetime like '0001-%' then null
                                else v_messagedatetime::timestamp end;
    old customermaster;
    new customermaster;
begin
    if v_id is not null and v_reviewstatus in (2, 3, 5, 6, 8, 9) then
        perform lms_customerreview(v_id, v_reviewstatus, v_loggedinuser);
        open v_message for select v_id as "currentId";
        return;
    end if;
    if v_id is null then
        insert into customermaster (customername, status, reviewstatus, createdby)
        values (v_customername, coalesce(v_isactive, 2), 1, v_loggedinuser)
        returning custpkid into v_id;
    else
        select * into old from customermaster where custpkid = v_id;
    end if;
    update customermaster
       set customertype = v_customertype, customerid = v_customerid, branchname = v_branchname,
           customername = v_customername, gstin = v_gstin, contactperson = v_contactperson,
           corporationcode = v_corporationcode, dateofestablishment = lms_todate(v_dateofeshtablishment),
           description = v_description,
           status = coalesce(v_isactive, status),
           reviewstatus = case when old.custpkid is null then 1 else 4 end,
           uniquemessageid = v_uniquemessageid, messagedatetime = coalesce(v_msgtime, messagedatetime, localtimestamp),
           intiatingpartyname = v_intiatingpartyname, intiatingpartyid = v_intiatingpartyid,
           processid = v_processid, transactiontype = v_transactiontype,
           accountnumber = v_accountnumber, accountholdername = v_accountholdername,
           accounttype = v_accounttype, financialinstitution = v_financialinstitution,
           ifsccode = v_ifsccode, numberofsignatories = coalesce(v_numberofsignatories, 0),
           purposeofenrollment = v_purposeenrl, mandateid = v_mandateid, memfld = v_memfld,
           countryid = v_countryid, stateid = v_stateid, cityid = v_cityid,
           schemeheadid = nullif(v_schemeheadid, 0), dbtmissionschemecode = v_dbtmissionschemecode,
           schemecode = v_dbtmissionschemecode,
           modeltype = v_modeltype::text, transactionprocess = coalesce(v_transactionprocess, 1),
           isotpenabled = coalesce(v_enableotp, 0), isdscenabled = coalesce(v_enabledsc, 0),
           bodtime = v_bodtime, eodtime = v_eodtime, customertranstype = coalesce(v_customertranstype, 0),
           updatedby = case when old.custpkid is null then null else v_loggedinuser end,
           updateddate = case when old.custpkid is null then null else localtimestamp end
     where custpkid = v_id
    returning * into new;
    perform lms_customeraudit(v_id, case when old.custpkid is null then 0 else 1 end, v_loggedinuser,
                              case when old.custpkid is null then null else old end, new);
    open v_message for select v_id as "currentId";
end $$;

-- The columns the lists read, one row a customer.
create or replace function lms_customerrows() returns table (
    "CustPkId" int, "CustomerId" text, "BranchName" text, "CustomerName" text, "GSTIN" text,
    "ContactPerson" text, "CorporationCode" text, "DateOfEstablishment" date, "Email" text,
    "MobileNumber" text, "Address1" text, "Address2" text, "CountryId" int, "StateId" int,
    "CityId" int, "Pincode" text, "Description" text, "Countryname" text, "StateName" text,
    "CityName" text, "SweepChargeId" int, "SweepChargeType" text, "Rate" text, "statusValue" text,
    "status" int, "CreatedBy" int, "UpdatedBy" int, "sortdate" timestamp, "CreatedName" text,
    "updateddate" timestamp, "UpdatedName" text, "ReviewStatus" int, "sweepexecutionapproval" int,
    "funddisbursementapproval" int, "SweepChargereviewstatus" int, "SweepChargeStatus" text,
    "RequestType" text, "ReasonNarration" text, "Schemename" text, "DscStatus" text,
    "DscReviewStatus" text, "CustomerType" text, "ModelType" text, "TransactionProcess" int,
    "intiatingPartyId" text, "intiatingPartyName" text, "accountNumber" text,
    "accountHolderName" text, "accountType" text, "financialInstitution" text, "iFSCCode" text,
    "PURPOSEOFENROLLMENT" text, "mandateId" text, "numberOfSignatories" int,
    "customertranstype" int, "BODTime" text, "EODTime" text, "isdelete" int)
language plpgsql stable as $$
begin
    return query
    select c.custpkid, c.customerid::text, c.branchname::text, c.customername::text, c.gstin::text,
           c.contactperson::text, c.corporationcode::text, c.dateofestablishment, c.email::text,
           c.mobilenumber::text, c.address1::text, c.address2::text, coalesce(c.countryid, 0),
           coalesce(c.stateid, 0), coalesce(c.cityid, 0), c.pincode::text, c.description::text,
           co.countryname::text, s.statename::text, ci.cityname::text,
           0, ''::text, ''::text, lms_customerstatus(c.status, c.reviewstatus), c.status,
           c.createdby, c.updatedby, c.createddate, lms_username(c.createdby), c.updateddate,
           lms_username(c.updatedby), c.reviewstatus, c.sweepexecutionapproval,
           c.funddisbursementapproval, 0, ''::text, lms_customerrequesttype(c.reviewstatus),
           c.reasonnarration::text, null::text,
           coalesce((select d.dscstatus from lms_customerdscstatus(c.custpkid) d), 'Not Enrolled'),
           coalesce((select d.reviewstatus::text from lms_customerdscstatus(c.custpkid) d), ''),
           c.customertype::text, c.modeltype::text, c.transactionprocess, c.intiatingpartyid::text,
           c.intiatingpartyname::text, c.accountnumber::text, c.accountholdername::text,
           c.accounttype::text, c.financialinstitution::text, c.ifsccode::text,
           c.purposeofenrollment::text, c.mandateid::text, c.numberofsignatories,
           c.customertranstype, c.bodtime::text, c.eodtime::text, c.isdelete
    from customermaster c
    left join countrymaster co on co.countryid = c.countryid
    left join statemaster s on s.stateid = c.stateid
    left join citymaster ci on ci.cityid = c.cityid;
end $$;

-- The signatory columns that GetDsc, the customer list and the view read.
create or replace function lms_signatoryrows(p_custpkid int) returns table (
    "CustPkId" int, "DSCsignatoriesId" bigint, "AddCanc" text, "STARTDATE" date, "ENDDATE" date,
    "PARTYNAME" text, "CERTIFICATENUMBER" text, "CERTIFICATEISSUER" text, "CERTIFICATETHUMBPRINT" text,
    "AADHARNUMBER" text, "PANNUMBER" text, "DESIGNATION" text, "DEPARTMENT" text, "SUBDEPARTMENT" text,
    "STREETNAME" text, "BUILDINGNUMBER" text, "POSTALCODE" text, "TOWNNAME" text,
    "DISTRICTCENSUSCODE" text, "STATECENSUSCODE" text, "PHONENUMBER" text, "MOBILENUMBER" text,
    "EMAILADDRESS" text, "MINAMTDBTTRAN" bigint, "MAXAMTDBTTRAN" bigint, "DscStatus" text,
    "REVIEWSTATUS" int)
language plpgsql stable as $$
begin
    return query
    select d.custpkid, d.dscsignatoriesid, d.addcanc::text, d.startdate, d.enddate, d.partyname::text,
           d.certificatenumber::text, d.certificateissuer::text, d.certificatethumbprint::text,
           d.aadharnumber::text, d.pannumber::text, d.designation::text, d.department::text,
           d.subdepartment::text, d.streetname::text, d.buildingnumber::text, d.postalcode::text,
           d.townname::text, d.districtcensuscode::text, d.statecensuscode::text, d.phonenumber::text,
           d.mobilenumber::text, d.emailaddress::text, d.minamtdbttran, d.maxamtdbttran,
           (select s.dscstatus from lms_customerdscstatus(d.custpkid) s), d.reviewstatus
    from dscsignatories d
    where d.custpkid = p_custpkid and d.isdelete = 0
    order by d.dscsignatoriesid;
end $$;

-- The customer list (GetCustomerMasterData): filters by name, GSTIN, creator, creation date, model
-- type, request type and status; a page of it, newest first unless v_sortorder is 'asc'; the count
-- of all that match; the signatories of v_customerid when one customer is asked for.
-- v_corporationcode is not a filter: the caller always sends the fixed code 'MMNUP' whatever the
-- user typed, and corporation codes are unique, so filtering on it would hide every other customer.
create or replace function getcustomermasterglms(
    v_userid int, v_customerid int, v_pageno int, v_pagesize int, v_customername text, v_gstin text,
    v_corporationcode text, v_createdby text, v_createdate timestamp, v_modeltype text,
    v_requesttype text, v_status text, v_sortorder text,
    v_cursor inout refcursor, v_cursor1 inout refcursor, v_cursor2 inout refcursor)
language plpgsql as $$
begin
    create temp table if not exists lms_customerpage on commit drop as select * from lms_customerrows() limit 0;
    delete from lms_customerpage;
    insert into lms_customerpage
    select r.* from lms_customerrows() r
    where r."isdelete" = 0
      and (coalesce(v_customerid, 0) = 0 or r."CustPkId" = v_customerid)
      and (v_customername is null or r."CustomerName" ilike '%' || v_customername || '%')
      and (v_gstin is null or r."GSTIN" ilike '%' || v_gstin || '%')
      and (v_createdby is null or r."CreatedName" ilike '%' || v_createdby || '%')
      and (v_createdate is null or r."sortdate"::date = v_createdate::date)
      and (v_modeltype is null or r."ModelType" = v_modeltype)
      and (v_requesttype is null or r."RequestType" ilike v_requesttype)
      and (v_status is null or r."statusValue" ilike v_status);
    open v_cursor for
        select * from lms_customerpage p
        order by case when lower(coalesce(v_sortorder, '')) = 'asc' then p."sortdate" end asc,
                 p."sortdate" desc, p."CustPkId" desc
        offset greatest(coalesce(v_pageno, 1) - 1, 0) * coalesce(nullif(v_pagesize, 0), 1)
        limit nullif(v_pagesize, 0);
    open v_cursor1 for select count(*) as "count" from lms_customerpage;
    open v_cursor2 for select * from lms_signatoryrows(coalesce(v_customerid, 0));
end $$;

-- Every customer not deleted, for the export (GetCustomerMasterExport).
create or replace function getcustomermasterforexport(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select * from lms_customerrows() r where r."isdelete" = 0 order by r."sortdate" desc, r."CustPkId" desc;
end $$;

-- Active customers by name (GetCustomerMasterList).
create or replace function udpgetcustomermasterlist(v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select c.custpkid as "CustPkId", c.customername as "CustomerName"
        from customermaster c where c.isdelete = 0 and c.status = 1 order by c.customername;
end $$;

-- Customers for a drop-down: the active ones, with the status of each.
-- v_accid: the customer of that account stays in the list even when it is not active.
create or replace function udpgetcustomerlistfordropdown(v_accid int, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_acccust int;
begin
    if coalesce(v_accid, 0) <> 0 and to_regclass('accountmaster') is not null then
        begin
            execute 'select customerid from accountmaster where accountid = $1' into v_acccust using v_accid;
        exception when others then
            v_acccust := null;
        end;
    end if;
    open v_cursor for
        select c.custpkid as "CustPkId", c.customername as "CustomerName", c.status as "status"
        from customermaster c
        where c.isdelete = 0 and (c.status = 1 or c.custpkid = v_acccust)
        order by c.customername;
end $$;

-- One customer for the edit form, and its first signatory.
create or replace function geteditedcustomermasterbyid(v_custpkid int, v_cursor inout refcursor, v_cursor2 inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select c.custpkid as "CustPkId", c.customerid as "CustomerId", c.branchname as "BranchName",
               c.customername as "CustomerName", c.gstin as "GSTIN", c.contactperson as "ContactPerson",
               c.corporationcode as "CorporationCode", c.dateofestablishment as "DateOfEstablishment",
               c.email as "Email", c.mobilenumber as "MobileNumber", c.address1 as "Address1",
               c.address2 as "Address2", c.pincode as "Pincode",
               c.description as "Description", c.status as "status", c.reviewstatus as "ReviewStatus",
               c.createdby as "CreatedBy", c.updatedby as "UPDATEDBY",
               c.uniquemessageid as "UNIQUEMESSAGEID",
               coalesce(c.messagedatetime, c.createddate) as "MESSAGEDATETIME",
               c.schemecode as "SCHEMECODE", c.intiatingpartyname as "INTIATINGPARTYNAME",
               c.intiatingpartyid as "INTIATINGPARTYID", c.processid as "PROCESSID",
               c.transactiontype as "TRANSACTIONTYPE", c.accountnumber as "ACCOUNTNUMBER",
               c.accountholdername as "ACCOUNTHOLDERNAME", c.accounttype as "ACCOUNTTYPE",
               c.financialinstitution as "FINANCIALINSTITUTION", c.ifsccode as "IFSCCODE",
               c.mandateid as "MANDATEID", c.numberofsignatories as "NUMBEROFSIGNATORIES",
               c.purposeofenrollment as "PURPOSEOFENROLLMENT", c.memfld as "MEMFLD",
               coalesce(c.countryid, 0) as "CountryId", coalesce(c.stateid, 0) as "StateId",
               coalesce(c.cityid, 0) as "CityId", c.dbtmissionschemecode as "dbtMissionSchemeCode",
               c.schemeheadid as "SchemeHeadId", c.customertype as "CustomerType",
               c.modeltype as "ModelType", c.transactionprocess as "TransactionProcess",
               c.isotpenabled as "ISOTPENABLED", c.isdscenabled as "ISDSCENABLED",
               c.bodtime as "BODTime", c.eodtime as "EODTime", c.customertranstype as "customertranstype"
        from customermaster c where c.custpkid = v_custpkid;
    open v_cursor2 for select * from lms_signatoryrows(v_custpkid) limit 1;
end $$;

-- 1 when another customer (not v_custpkid) has this corporation code, else 0.
create or replace function udpcheckcorporationcodeexists(v_code text, v_custpkid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select case when exists (select 1 from customermaster c
                                 where upper(c.corporationcode) = upper(btrim(v_code))
                                   and c.custpkid <> coalesce(v_custpkid, 0) and c.isdelete = 0)
                    then 1 else 0 end as "IsExists";
end $$;

-- Who made the customer and when; who changed it last and when (none if never changed).
create or replace function getcreatednupateddatecustomermaster(v_customerid int, v_cursor inout refcursor,
                                                               v_update inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select lms_username(c.createdby) as "FirstName", ''::text as "LastName",
               to_char(c.createddate, 'DD-MM-YYYY HH12:MI AM') as "CreatedDate"
        from customermaster c where c.custpkid = v_customerid;
    open v_update for
        select lms_username(c.updatedby) as "FirstName", ''::text as "LastName",
               to_char(c.updateddate, 'DD-MM-YYYY HH12:MI AM') as "UpdatedDate"
        from customermaster c where c.custpkid = v_customerid and c.updateddate is not null;
end $$;

-- Customers for account linking and other modules: all not deleted, or the one asked for.
create or replace function getcustomernameforaclink(v_userid int, v_customerid int, v_modulename text,
                                                    v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select c.custpkid as "CustPkId", coalesce(c.customerid, '') as "CustomerId",
               c.customername as "CustomerName", c.status as "status"
        from customermaster c
        where c.isdelete = 0 and (coalesce(v_customerid, 0) = 0 or c.custpkid = v_customerid)
          and (coalesce(v_customerid, 0) <> 0 or c.status = 1)
        order by c.customername;
end $$;

-- Customers with their corporation codes: the active ones, or the one asked for.
create or replace function getcustomercorporationcode(v_userid int, v_customerid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select c.custpkid as "CustPkId", coalesce(c.customerid, '') as "CustomerId",
               c.customername as "CustomerName", c.corporationcode as "corporationcode", c.status as "status"
        from customermaster c
        where c.isdelete = 0 and (coalesce(v_customerid, 0) = 0 or c.custpkid = v_customerid)
          and (coalesce(v_customerid, 0) <> 0 or c.status = 1)
        order by c.customername;
end $$;
