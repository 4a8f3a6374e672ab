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
select setval('branchmaster_branchid_seq', greatest((select max(branchid) from branchmaster), (select last_value from branchmaster_branchid_seq), 1));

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
           c.reasonnarration::text,
           (select h.schemename::text from schemeheadmaster h where h.schemeheadid = c.schemeheadid),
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

-- The customer a user belongs to (usermaster.bankcorpuser, the BankCorpUser of the users' area,
-- db/32_users.sql); 0 for a bank user, who sees every customer.
create or replace function lms_usercustomer(p_userid int) returns int
language plpgsql stable as $$
declare
    v int;
begin
    if not lms_hascolumn('usermaster', 'bankcorpuser') then
        return 0;
    end if;
    execute 'select bankcorpuser from usermaster where userid = $1' into v using p_userid;
    return coalesce(v, 0);
end $$;

-- The customer list (GetCustomerMasterData): filters by name, GSTIN, creator, creation date, model
-- type, request type and status; a page of it, newest first unless v_sortorder is 'asc'; the count
-- of all that match; the signatories of v_customerid when one customer is asked for. A customer's
-- user sees its own customer only.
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
      and (lms_usercustomer(v_userid) in (0, r."CustPkId"))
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

-- Every customer not deleted (a customer's user: its own), for the export (GetCustomerMasterExport).
create or replace function getcustomermasterforexport(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select * from lms_customerrows() r
        where r."isdelete" = 0 and lms_usercustomer(v_userid) in (0, r."CustPkId")
        order by r."sortdate" desc, r."CustPkId" desc;
end $$;

-- Active customers by name (GetCustomerMasterList).
create or replace function udpgetcustomermasterlist(v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select c.custpkid as "CustPkId", c.customername as "CustomerName"
        from customermaster c where c.isdelete = 0 and c.status = 1 order by c.customername;
end $$;

-- Customers for a drop-down: the active ones (a customer's user: its own), with the status of each.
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
          and lms_usercustomer(v_userid) in (0, c.custpkid)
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

-- Customers for account linking and other modules: the active ones, or the one asked for (a
-- customer's user: its own only).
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
          and lms_usercustomer(v_userid) in (0, c.custpkid)
        order by c.customername;
end $$;

-- Customers with their corporation codes: the active ones, or the one asked for (a customer's
-- user: its own only).
create or replace function getcustomercorporationcode(v_userid int, v_customerid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select c.custpkid as "CustPkId", coalesce(c.customerid, '') as "CustomerId",
               c.customername as "CustomerName", c.corporationcode as "corporationcode", c.status as "status"
        from customermaster c
        where c.isdelete = 0 and (coalesce(v_customerid, 0) = 0 or c.custpkid = v_customerid)
          and (coalesce(v_customerid, 0) <> 0 or c.status = 1)
          and lms_usercustomer(v_userid) in (0, c.custpkid)
        order by c.customername;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Delete, bulk authorize, audit history
-- ---------------------------------------------------------------------------------------------
-- True when table p_table has a column p_column holding p_id in a row not deleted. Tables of later
-- areas are looked at only once they exist.
create or replace function lms_customerinuse(p_table text, p_column text, p_id int) returns boolean
language plpgsql stable as $$
declare
    v_found boolean;
    v_hasdelete boolean;
begin
    if to_regclass(p_table) is null or not exists (select 1 from information_schema.columns
                                                   where table_schema = current_schema()
                                                     and table_name = p_table and column_name = p_column) then
        return false;
    end if;
    v_hasdelete := exists (select 1 from information_schema.columns where table_schema = current_schema()
                           and table_name = p_table and column_name = 'isdelete');
    execute format('select exists (select 1 from %I where %I::text = $1::text%s)', p_table, p_column,
                   case when v_hasdelete then ' and coalesce(isdelete, 0) = 0' else '' end)
    into v_found using p_id;
    return v_found;
end $$;

-- DeleteCustomer: 1 in use by accounts and account links, 2 by accounts (accountmaster), 3 by
-- account links (accountlinkmaster, once that area is loaded), 5 by users (a customer's users,
-- usermaster.bankcorpuser, or users mapped to it, usercustomermapping); else the deletion goes to the
-- checker (reviewstatus 7) and the answer is 4; a customer that was never approved (pending
-- addition) is deleted at once (0).
create or replace function deletecustomer(v_custpkid int, v_loggedinuser int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_acc boolean := lms_customerinuse('accountmaster', 'customerid', v_custpkid);
    v_link boolean := lms_customerinuse('accountlinkmaster', 'customerid', v_custpkid);
    v_user boolean := lms_customerinuse('usermaster', 'bankcorpuser', v_custpkid)
                      or lms_customerinuse('usercustomermapping', 'customerid', v_custpkid);
    v_result int;
    old customermaster;
    new customermaster;
begin
    select * into old from customermaster where custpkid = v_custpkid and isdelete = 0;
    if old.custpkid is null then
        v_result := 0;
    elsif v_acc and v_link then v_result := 1;
    elsif v_acc then v_result := 2;
    elsif v_link then v_result := 3;
    elsif v_user then v_result := 5;
    else
        if old.reviewstatus in (1, 3) then
            update customermaster set isdelete = 1, status = 0, reviewstatus = 8,
                   updatedby = v_loggedinuser, updateddate = localtimestamp
             where custpkid = v_custpkid returning * into new;
            v_result := 0;
        else
            update customermaster set reviewstatus = 7, updatedby = v_loggedinuser, updateddate = localtimestamp
             where custpkid = v_custpkid returning * into new;
            v_result := 4;
        end if;
        perform lms_customeraudit(v_custpkid, 2, v_loggedinuser, old, new);
    end if;
    open v_cursor for select v_result as "Result";
end $$;

-- The checker's decision for one customer of a bulk authorization: v_status 1 approves, 0 rejects
-- the pending step (v_reviewstatus: the customer's review state as listed).
create or replace function bulkcustomerauthorize(v_custpkid int, v_reviewstatus int, v_status int, v_userid int) returns void
language plpgsql as $$
declare
    v_now int;
begin
    select reviewstatus into v_now from customermaster where custpkid = v_custpkid and isdelete = 0;
    if v_now in (1, 4, 7) then
        perform lms_customerreview(v_custpkid,
            case v_now when 1 then case when v_status = 1 then 2 else 3 end
                       when 4 then case when v_status = 1 then 5 else 6 end
                       else case when v_status = 1 then 8 else 9 end end,
            v_userid);
    end if;
end $$;

-- Every change of one customer, oldest first.
create or replace function udpgetcutomeraudithistory(v_custpkid int, v_userloginid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select c.customername as "CustomerName", a.fieldname as "fieldName", a.oldvalue as "oldValue",
               a.newvalue as "newValue", a.action as "action", a.createddate as "createdDate",
               coalesce(lms_username(a.createdby), '') as "CreatedBy"
        from customeraudit a join customermaster c on c.custpkid = a.custpkid
        where a.custpkid = v_custpkid
        order by a.id;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Bulk upload (UploadCustomer, UploadCustomerFromService, GetAndInsertImportFileData)
-- ---------------------------------------------------------------------------------------------
-- Uploaded files of every master (ImportOracBAL): who, when, how many rows, what failed.
create table if not exists importdetails (
    importid           serial primary key,
    filename           varchar(300) not null,
    originalfilename   varchar(300),
    mastername         varchar(50) not null,
    importedby         int,
    importeddate       timestamp not null default localtimestamp,
    downloadfolderpath varchar(500),
    customerid         int,
    schemeid           int,
    billid             int,
    totalcount         int,
    failuredetail      text,
    status             varchar(50) not null default 'Uploaded',
    updatedby          int,
    updateddate        timestamp
);
create index if not exists importdetails_master_idx on importdetails (mastername, importedby);

create or replace function udpinsertimportdetails(v_filename text, v_importedby int, v_originalfilename text,
    v_mastername text, v_importid inout refcursor, v_downloadfolderpath text, v_customerid int,
    v_schemeid int, v_billid int)
language plpgsql as $$
declare
    v_id int;
begin
    insert into importdetails (filename, originalfilename, mastername, importedby, downloadfolderpath,
                               customerid, schemeid, billid)
    values (v_filename, v_originalfilename, v_mastername, v_importedby, v_downloadfolderpath,
            v_customerid, v_schemeid, v_billid)
    returning importid into v_id;
    open v_importid for select v_id as "currentId";
end $$;

-- The user's uploads of one master, newest first.
create or replace function udpgetimportfiledata(v_userid int, v_mastertype text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select i.importid as "ImportId", i.filename as "FileName", i.originalfilename as "OriginalFileName",
               to_char(i.importeddate, 'DD-MM-YYYY HH12:MI AM') as "ImportedDate",
               coalesce(lms_username(i.importedby), '') as "ImportedBy", i.totalcount as "TotalCount",
               i.failuredetail as "FailureDetail", i.status as "Status"
        from importdetails i
        where i.importedby = v_userid and i.mastername = v_mastertype
        order by i.importid desc;
end $$;

-- The outcome of an upload: v_totalcount -1 marks it failed; a failure detail (the error file) marks
-- it processed with errors.
create or replace function udpupdateimportdata(v_filename text, v_updatedby int, v_failuredetail text,
                                               v_totalcount int, v_importid int) returns int
language plpgsql as $$
declare
    n int;
begin
    update importdetails
       set totalcount = v_totalcount,
           failuredetail = coalesce(nullif(btrim(v_failuredetail), ''), failuredetail),
           status = case when v_totalcount = -1 then 'Failed'
                         when nullif(btrim(v_failuredetail), '') is not null then 'Processed with errors'
                         else 'Processed' end,
           updatedby = v_updatedby, updateddate = localtimestamp
     where importid = v_importid;
    get diagnostics n = row_count;
    return n;
end $$;

-- The id of a country, a state of a country or a city of a state by name (0 when none).
create or replace function udpvalidatestatecity(v_flag text, v_countryname text, v_statename text,
    v_cityname text, v_icountryid int, v_istateid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select coalesce(case v_flag
            when 'Country' then (select countryid from countrymaster where upper(countryname) = upper(btrim(v_countryname)))
            when 'State' then (select stateid from statemaster where countryid = v_icountryid
                                                             and upper(statename) = upper(btrim(v_statename)))
            when 'City' then (select cityid from citymaster where stateid = v_istateid
                                                           and upper(cityname) = upper(btrim(v_cityname)))
            end, 0) as "Id";
end $$;

-- The rows of an upload (validated by the caller) become customers pending the checker's approval.
-- The state and city come by name. Answers the count of customers made as Message.
create or replace function udpuploadcustomer(v_uploadcustomerxml text, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    r record;
    v_n int := 0;
    new customermaster;
begin
    for r in
        select btrim(x.customerid) as customerid, btrim(x.branchname) as branchname, btrim(x.customername) as customername,
               btrim(x.gstin) as gstin, btrim(x.contactperson) as contactperson, btrim(x.corporationcode) as corporationcode,
               btrim(x.dateofestablishment) as dateofestablishment, btrim(x.email) as email,
               btrim(x.mobilenumber) as mobilenumber, x.description, x.address1, x.address2,
               s.countryid, s.stateid, ci.cityid, btrim(x.pincode) as pincode
        from xmltable('/UploadCustomer/Rows' passing xmlparse(document v_uploadcustomerxml)
                      columns customerid text path 'CustomerId', branchname text path 'BranchName',
                              customername text path 'CustomerName', gstin text path 'GSTIN',
                              contactperson text path 'ContactPerson', corporationcode text path 'CorporationCode',
                              dateofestablishment text path 'DateOfEstablishment', email text path 'Email',
                              mobilenumber text path 'MobileNumber', description text path 'Description',
                              address1 text path 'Address1', address2 text path 'Address2',
                              state text path 'State', city text path 'City', pincode text path 'PinCode') x
        left join statemaster s on upper(s.statename) = upper(btrim(x.state))
        left join citymaster ci on ci.stateid = s.stateid and upper(ci.cityname) = upper(btrim(x.city))
    loop
        insert into customermaster (customerid, branchname, customername, gstin, contactperson, corporationcode,
               dateofestablishment, email, mobilenumber, address1, address2, countryid, stateid, cityid,
               pincode, description, status, reviewstatus, messagedatetime, createdby)
        values (r.customerid, nullif(r.branchname, ''), r.customername, r.gstin, r.contactperson, r.corporationcode,
               lms_todate(r.dateofestablishment), r.email, r.mobilenumber, nullif(r.address1, ''),
               nullif(r.address2, ''), r.countryid, r.stateid, r.cityid, nullif(r.pincode, ''),
               nullif(r.description, ''), 2, 1, localtimestamp, v_userid)
        returning * into new;
        perform lms_customeraudit(new.custpkid, 0, v_userid, null, new);
        v_n := v_n + 1;
    end loop;
    open v_cursor for select v_n::text as "Message";
end $$;

-- ---------------------------------------------------------------------------------------------
-- Lookups: LGD state and district codes, schemes
-- ---------------------------------------------------------------------------------------------
create table if not exists lgdstatecode (
    statelgdcodeid serial primary key,
    statename      varchar(100) not null,
    statelgdcode   int not null unique
);
create table if not exists lgddistrictcode (
    districtlgdcodeid serial primary key,
    districtname      varchar(100) not null,
    districtlgdcode   int not null unique,
    statelgdcode      int not null references lgdstatecode (statelgdcode)
);
insert into lgdstatecode (statelgdcodeid, statename, statelgdcode) values
    (1, 'Maharashtra', 27), (2, 'Gujarat', 24), (3, 'Karnataka', 29)
on conflict do nothing;
insert into lgddistrictcode (districtlgdcodeid, districtname, districtlgdcode, statelgdcode) values
    (1, 'Mumbai', 482, 27), (2, 'Pune', 519, 27), (3, 'Nagpur', 518, 27),
    (4, 'Ahmedabad', 438, 24), (5, 'Surat', 466, 24), (6, 'Bengaluru Urban', 572, 29)
on conflict do nothing;
select setval('lgdstatecode_statelgdcodeid_seq', greatest((select max(statelgdcodeid) from lgdstatecode), (select last_value from lgdstatecode_statelgdcodeid_seq), 1));
select setval('lgddistrictcode_districtlgdcodeid_seq', greatest((select max(districtlgdcodeid) from lgddistrictcode), (select last_value from lgddistrictcode_districtlgdcodeid_seq), 1));

create or replace function getstatecodelist(v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select statelgdcodeid as "statelgdcodeid", statename as "statename", statelgdcode as "statelgdcode",
               statelgdcode as "STATEID"
        from lgdstatecode order by statename;
end $$;

create or replace function getdistrictcodelist(v_statelgdcode int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select districtlgdcodeid as "districtlgdcodeid", districtname as "districtname",
               districtlgdcode as "districtlgdcode"
        from lgddistrictcode where statelgdcode = v_statelgdcode order by districtname;
end $$;

-- 'Valid' when the state code is known and the district code is one of its districts.
create or replace function validatedsclgdcode(p_statelgdcode int, p_districtlgdcode int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select case when not exists (select 1 from lgdstatecode where statelgdcode = p_statelgdcode)
                        then 'Invalid State LGD Code'
                    when not exists (select 1 from lgddistrictcode where statelgdcode = p_statelgdcode
                                                                  and districtlgdcode = p_districtlgdcode)
                        then 'Invalid District LGD Code'
                    else 'Valid' end as "message";
end $$;

-- True when the table of a later area exists with the column.
create or replace function lms_hascolumn(p_table text, p_column text) returns boolean
language sql stable as $$
    select exists (select 1 from information_schema.columns
                   where table_schema = current_schema() and table_name = p_table and column_name = p_column)
$$;

-- Every scheme head not deleted (GETALLSCHEMES: GetSchemeNameList of the customers and of the work
-- orders), from schemeheadmaster of the schemes' area (db/45_schemes.sql). A scheme head belongs
-- to no customer, so v_custid does not narrow the list.
create or replace function getallschemes(v_custid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select h.schemeheadid as "SCHEMEHEADID", h.schemename as "SCHEMENAME" from schemeheadmaster h
        where h.isdelete = 0
        order by h.schemename;
end $$;

-- The limit ledger (GetLimitLedger): every limit configured for a customer's account, newest first,
-- as the limits' lists show them (lms57_limitrows of the limits' area, db/57_limits.sql).
create or replace function getlimitledger(v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select * from lms57_limitrows(0) l order by l.limitconfigmasterid desc;
end $$;

-- ---------------------------------------------------------------------------------------------
-- DSC: signatories, the enrolment file, its workflow and the signing token
-- ---------------------------------------------------------------------------------------------
-- A certificate date as the code hands it over: MM-dd-yyyy (ExtractDscData) or yyyy-MM-dd.
create or replace function lms_dscdate(p text) returns date
language sql immutable as $$
    select case when p is null or btrim(p) = '' then null
                when p ~ '^\d{2}-\d{2}-\d{4}' then to_date(substr(p, 1, 10), 'MM-DD-YYYY')
                else substr(p, 1, 10)::date end
$$;

-- Next number of the day for a module ('001', '002', ...), for file and message ids.
create table if not exists dailysequence (
    modulename varchar(50) not null,
    seqdate    date not null,
    lastvalue  int not null,
    primary key (modulename, seqdate)
);

create or replace function lms_nextdailyseq(p_module text) returns text
language plpgsql as $$
declare
    v int;
begin
    insert into dailysequence (modulename, seqdate, lastvalue) values (p_module, current_date, 1)
    on conflict (modulename, seqdate) do update set lastvalue = dailysequence.lastvalue + 1
    returning lastvalue into v;
    return lpad(v::text, 3, '0');
end $$;

create or replace function getdailyseqkeyformodule(p_modulename text) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for select lms_nextdailyseq(p_modulename) as "SeqKey";
    return next c;
end $$;

create or replace function getdailyseqkeyfordsc() returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for select lms_nextdailyseq('DSCEnroll') as "SeqKey";
    return next c;
end $$;

-- Saves the signatories of a customer from the XML of createSignatoriesXml: a row with
-- DSCSIGNATORIESID 0 is new; AddCanc 'Canc' asks for an enrolled signatory's cancellation.
create or replace function savedscdetails(v_digitalsignatories text, v_custpkid int) returns void
language plpgsql as $$
declare
    r record;
begin
    for r in
        select * from xmltable('/rows/xmldata' passing xmlparse(document v_digitalsignatories)
            columns id bigint path 'DSCSIGNATORIESID', startdate text path 'startDate', enddate text path 'endDate',
                    partyname text path 'partyName', certificatenumber text path 'certificateNumber',
                    certificateissuer text path 'certificateIssuer', certificatethumbprint text path 'certificateThumbPrint',
                    aadharnumber text path 'aadharNumber', pannumber text path 'panNumber',
                    designation text path 'designation', department text path 'department',
                    subdepartment text path 'subDepartment', streetname text path 'streetName',
                    buildingnumber text path 'buildingNumber', postalcode text path 'postalCode',
                    townname text path 'townName', districtcensuscode text path 'districtCensusCode',
                    statecensuscode text path 'stateCensusCode', phonenumber text path 'phoneNumber',
                    mobilenumber text path 'mobileNumber', emailaddress text path 'emailAddress',
                    minamtdbttran text path 'minAmtDbtTran', maxamtdbttran text path 'maxAmtDbtTran',
                    addcanc text path 'AddCanc', approvalstatus text path 'ApprovalStatus')
    loop
        if coalesce(r.id, 0) = 0 then
            insert into dscsignatories (custpkid, startdate, enddate, partyname, certificatenumber,
                   certificateissuer, certificatethumbprint, aadharnumber, pannumber, designation,
                   department, subdepartment, streetname, buildingnumber, postalcode, townname,
                   districtcensuscode, statecensuscode, phonenumber, mobilenumber, emailaddress,
                   minamtdbttran, maxamtdbttran, addcanc, approvalstatus, reviewstatus)
            values (v_custpkid, lms_dscdate(r.startdate), lms_dscdate(r.enddate), btrim(r.partyname),
                   btrim(r.certificatenumber), btrim(r.certificateissuer), btrim(r.certificatethumbprint),
                   btrim(r.aadharnumber), btrim(r.pannumber), btrim(r.designation), btrim(r.department),
                   btrim(r.subdepartment), btrim(r.streetname), btrim(r.buildingnumber), btrim(r.postalcode),
                   btrim(r.townname), btrim(r.districtcensuscode), btrim(r.statecensuscode),
                   btrim(r.phonenumber), btrim(r.mobilenumber), btrim(r.emailaddress),
                   coalesce(nullif(btrim(r.minamtdbttran), '')::bigint, 0),
                   coalesce(nullif(btrim(r.maxamtdbttran), '')::bigint, 0),
                   coalesce(nullif(btrim(r.addcanc), ''), 'Add'), nullif(btrim(r.approvalstatus), ''), 1);
        elsif btrim(r.addcanc) = 'Canc' then
            update dscsignatories set addcanc = 'Canc', reviewstatus = 1, updateddate = localtimestamp
             where dscsignatoriesid = r.id and custpkid = v_custpkid;
        else
            update dscsignatories
               set startdate = lms_dscdate(r.startdate), enddate = lms_dscdate(r.enddate),
                   partyname = btrim(r.partyname), certificatenumber = btrim(r.certificatenumber),
                   certificateissuer = btrim(r.certificateissuer),
                   certificatethumbprint = btrim(r.certificatethumbprint), aadharnumber = btrim(r.aadharnumber),
                   pannumber = btrim(r.pannumber), designation = btrim(r.designation),
                   department = btrim(r.department), subdepartment = btrim(r.subdepartment),
                   streetname = btrim(r.streetname), buildingnumber = btrim(r.buildingnumber),
                   postalcode = btrim(r.postalcode), townname = btrim(r.townname),
                   districtcensuscode = btrim(r.districtcensuscode), statecensuscode = btrim(r.statecensuscode),
                   phonenumber = btrim(r.phonenumber), mobilenumber = btrim(r.mobilenumber),
                   emailaddress = btrim(r.emailaddress),
                   minamtdbttran = coalesce(nullif(btrim(r.minamtdbttran), '')::bigint, 0),
                   maxamtdbttran = coalesce(nullif(btrim(r.maxamtdbttran), '')::bigint, 0),
                   addcanc = coalesce(nullif(btrim(r.addcanc), ''), addcanc), reviewstatus = 1,
                   updateddate = localtimestamp
             where dscsignatoriesid = r.id and custpkid = v_custpkid;
        end if;
    end loop;
end $$;

-- GetDsc: the customer's signatories (implicit result).
create or replace function getdscdetails(v_custpkid int) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for select * from lms_signatoryrows(v_custpkid);
    return next c;
end $$;

-- Removes a signatory that is not enrolled yet; an enrolled one is cancelled through SaveDscDetails.
create or replace function deletesignatorydsc(p_dscsignatoriesid int, p_cursor inout refcursor)
language plpgsql as $$
declare
    v_review int;
begin
    select reviewstatus into v_review from dscsignatories where dscsignatoriesid = p_dscsignatoriesid and isdelete = 0;
    if v_review is null then
        open p_cursor for select 'Signatory not found.'::text as "message";
    elsif v_review = 2 then
        open p_cursor for select 'Signatory is enrolled; request its cancellation instead.'::text as "message";
    else
        update dscsignatories set isdelete = 1, updateddate = localtimestamp where dscsignatoriesid = p_dscsignatoriesid;
        open p_cursor for select 'Signatory deleted successfully.'::text as "message";
    end if;
end $$;

-- Registers files handed to the outside (one xmldata a file); answers FileId and FileName of each.
create or replace function insertintosftpfileregister(p_xmldata text) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
    v_ids bigint[] := '{}';
    r record;
    v_id bigint;
begin
    for r in
        select * from xmltable('/rows/xmldata' passing xmlparse(document p_xmldata)
            columns filename text path 'fileName', filetype text path 'fileType', affectedids text path 'afftectedIds',
                    batchid text path 'batchid', filepath text path 'filePath', sftpfilepath text path 'sftpFilePath')
    loop
        insert into sftpfileregister (filename, filetype, affectedids, batchid, filestoragepath, sftpfilepath,
                                      customerid, status, messageid, mivivoxmlfilepath)
        values (r.filename, r.filetype, r.affectedids, r.batchid, r.filepath, r.sftpfilepath,
                case when r.filetype = 'DSCEnroll' and r.affectedids ~ '^\d+$' then r.affectedids::int end,
                'Inserted', r.filename, r.filepath)
        returning fileid into v_id;
        v_ids := v_ids || v_id;
    end loop;
    open c for select f.fileid as "FileId", f.filename as "FileName" from sftpfileregister f
               where f.fileid = any (v_ids) order by f.fileid;
    return next c;
end $$;

create or replace function updatesftpdetailsdsc(p_status text, p_fileid bigint) returns void
language plpgsql as $$
begin
    update sftpfileregister set status = p_status, updateddate = localtimestamp where fileid = p_fileid;
end $$;

-- The customer's latest file of a module (getSftpDetails): p_moduleprimarykey is the customer id.
create or replace function getsftpdetailsfordsc(p_moduleprimarykey text, p_modulename text) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select f.fileid as "fileId", f.customerid as "customerid", coalesce(f.mivivoxmlfilepath, '') as "mivivoXmlfilePath",
               f.status as "status", f.messageid as "messageId"
        from sftpfileregister f
        where f.filetype = p_modulename and f.customerid::text = btrim(p_moduleprimarykey)
        order by f.fileid desc limit 1;
    return next c;
end $$;

-- The DSC state of the customer and the id of its latest enrolment file (0 when none).
create or replace function getdscfilestatus(p_customerid int, p_cursor inout refcursor, p_fileid out bigint)
language plpgsql as $$
begin
    p_fileid := coalesce((select max(f.fileid) from sftpfileregister f
                          where f.filetype = 'DSCEnroll' and f.customerid = p_customerid), 0);
    open p_cursor for select s.dscstatus as "dscstatus" from lms_customerdscstatus(p_customerid) s;
end $$;

-- The enrolment file of a customer for the copy to the outside (GetDSCDetailsForSFTP).
create or replace function getdscdetailsforsftp(p_customeid text, p_data inout refcursor)
language plpgsql as $$
begin
    open p_data for
        select f.filestoragepath as "FILESTORAGEPATH", c.modeltype as "MODELTYPE", c.customertype as "CUSTOMERTYPE"
        from sftpfileregister f join customermaster c on c.custpkid = f.customerid
        where f.filetype = 'DSCEnroll' and f.customerid::text = btrim(p_customeid)
        order by f.fileid desc limit 1;
end $$;

-- The checker's decision on the customer's pending signatories: 'A' enrols the added ones and
-- removes the cancelled ones, 'R' rejects them.
create or replace function udpapproverejectdsc(v_customerid text, v_approvereject text, v_cursor inout refcursor)
language plpgsql as $$
declare
    n int;
begin
    if v_approvereject = 'A' then
        update dscsignatories set isdelete = case when addcanc = 'Canc' then 1 else isdelete end,
               reviewstatus = 2, updateddate = localtimestamp
         where custpkid::text = btrim(v_customerid) and isdelete = 0 and reviewstatus = 1;
    else
        update dscsignatories set reviewstatus = 3, updateddate = localtimestamp
         where custpkid::text = btrim(v_customerid) and isdelete = 0 and reviewstatus = 1;
    end if;
    get diagnostics n = row_count;
    open v_cursor for select n as "Count";
end $$;

-- The workflow state of each record of a module (approveRejectWorkflow, GetWorkFlowStatus):
-- the stage it waits at and its name.
create table if not exists workflowrecordstatus (
    modulename       varchar(50) not null,
    moduleprimarykey bigint not null,
    customerid       int,
    stagenumber      int not null,
    workflowstagename varchar(200) not null,
    lastactionby     int,
    updateddate      timestamp not null default localtimestamp,
    primary key (modulename, moduleprimarykey)
);

-- approveRejectWorkflow and GetWorkFlowStatus, which follow the configured stages, are in
-- db/52_beneficiaries.sql.

-- Signing tokens of approved files (checkToken, ExpireToken). The approval makes one (with the
-- file's path and message id); the signer's later check finds it while it is live (30 minutes),
-- for the same user, and uses it up.
create table if not exists signingtoken (
    tokenid           bigserial primary key,
    modulename        varchar(50) not null,
    filekey           bigint not null,
    userid            int not null,
    messageid         varchar(100),
    mivivoxmlfilepath varchar(500),
    customerid        int,
    createddate       timestamp not null default localtimestamp,
    isexpired         int not null default 0
);
create index if not exists signingtoken_key_idx on signingtoken (modulename, filekey);

create or replace function checktoken(p_userid int, p_key int, p_messageid text, p_modulename text,
                                      p_mivivoxmlfilepath text, p_customerid int) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
    t signingtoken;
begin
    if p_mivivoxmlfilepath is not null then
        update signingtoken set isexpired = 1 where modulename = p_modulename and filekey = p_key and isexpired = 0;
        insert into signingtoken (modulename, filekey, userid, messageid, mivivoxmlfilepath, customerid)
        values (p_modulename, p_key, p_userid, p_messageid, p_mivivoxmlfilepath, p_customerid)
        returning * into t;
    else
        update signingtoken s set isexpired = 1
         where s.tokenid = (select x.tokenid from signingtoken x
                            where x.modulename = p_modulename and x.filekey = p_key and x.userid = p_userid
                              and x.isexpired = 0 and x.createddate > localtimestamp - interval '30 minutes'
                            order by x.tokenid desc limit 1)
        returning s.* into t;
    end if;
    open c for select t.customerid as "customerid", t.mivivoxmlfilepath as "mivivoXmlfilePath",
                      t.messageid as "messageId"
               where t.tokenid is not null;
    return next c;
end $$;

create or replace function expiretoken(p_userid int, p_key int, p_modulename text) returns void
language plpgsql as $$
begin
    update signingtoken set isexpired = 1 where modulename = p_modulename and filekey = p_key and isexpired = 0;
end $$;
