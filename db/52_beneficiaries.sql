-- Beneficiaries: api/BeneficiaryMasterApi (beneficiary master, its review steps and upload) and
-- api/BenefApi (the MIVIVO beneficiaries sent to CPSMS, their workflow, files and LGD lookups).
--
-- Values that the code hands over in plain text are kept in plain text (the code encrypts ids,
-- names and numbers with EncryptStringAES only for the way to the browser).
-- Review steps of a beneficiary master (reviewstatus), as BeneficiaryMasterBulkAuthorize1 reads them:
--   1 created, 4 edited, 7 delete requested       (the customer's checker: AuthorizeStatus 2 / 3)
--   10 create or edit sent to the bank, 13 delete sent to the bank   (the bank: 2 / 3)
--   2 approved (active), 3 rejected, 8 deleted
-- requesttype: 1 create, 2 edit, 3 delete.

-- ---------------------------------------------------------------------------------------------
-- LGD lookups (Local Government Directory codes). States and districts are the customers' area's
-- (lgdstatecode, lgddistrictcode and their lists, 30_customers.sql); blocks, panchayats, villages,
-- towns and tehsils are here. UpdateLGDCode refreshes states to panchayats from MIVIVO's LocationAPI.
-- ---------------------------------------------------------------------------------------------
create table if not exists blocklgd (
    blocklgdcodeid  serial primary key,
    statelgdcode    int,
    districtlgdcode int not null,
    blocklgdcode    int not null unique,
    blockname       varchar(100) not null
);

create table if not exists panchayatlgd (
    panchayatlgdcodeid serial primary key,
    statelgdcode       int,
    districtlgdcode    int,
    blocklgdcode       int not null,
    panchayatlgdcode   int not null unique,
    panchayatname      varchar(150) not null
);

create table if not exists villagelgd (
    id              serial primary key,
    villagelgdcode  int not null unique,
    villagename     varchar(150) not null
);

create table if not exists townlgd (
    id          serial primary key,
    townlgdcode int not null unique,
    townname    varchar(150) not null
);

create table if not exists tehsillgd (
    id             serial primary key,
    tehsillgdcode  int not null unique,
    tehsilname     varchar(150) not null
);

-- The villages, towns and tehsils, which no job makes (UpdateLGDCode brings states to panchayats).
insert into villagelgd (villagelgdcode, villagename) values (556101, 'Wagholi'), (556102, 'Lohegaon'), (556201, 'Koradi')
on conflict do nothing;
insert into townlgd (townlgdcode, townname) values (802001, 'Pune (M Corp.)'), (802101, 'Kamptee (M Cl)') on conflict do nothing;
insert into tehsillgd (tehsillgdcode, tehsilname) values (4327, 'Haveli'), (4301, 'Kamptee') on conflict do nothing;

-- BeneficiaryMasterApi: the blocks of a district; BenefApi: every block.
create or replace function getblockcodelist(v_distlgd text, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select blocklgdcodeid as "blocklgdcodeid", blockname as "blockname", blocklgdcode as "blocklgdcode"
        from blocklgd where districtlgdcode::text = trim(v_distlgd) order by blockname;
end $$;

create or replace function getblockcodelist(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select blocklgdcodeid as "blocklgdcodeid", blockname as "blockname", blocklgdcode as "blocklgdcode",
               blocklgdcodeid as "id"
        from blocklgd order by blockname;
end $$;

-- Called with no cursor parameter: the panchayats of a block are the implicit result.
create or replace function getpanchayatcodelist(p_blocklgd text) returns setof refcursor language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select panchayatlgdcodeid as "PANCHAYATLGDCODEID", panchayatname as "PANCHAYATNAME", panchayatlgdcode as "PANCHAYATLGDCODE"
        from panchayatlgd where blocklgdcode::text = trim(p_blocklgd) order by panchayatname;
    return next c;
end $$;

create or replace function getvillagecodelist(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select id as "id", villagename as "villagename", villagelgdcode as "villagelgdcode" from villagelgd order by villagename;
end $$;

create or replace function gettowncodelist(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select id as "id", townname as "townname", townlgdcode as "townlgdcode" from townlgd order by townname;
end $$;

create or replace function gettehsilcode(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select id as "id", tehsilname as "tehsilname", tehsillgdcode as "tehsillgdcode" from tehsillgd order by tehsilname;
end $$;

-- UpdateLGDCode: one upsert a code that MIVIVO's LocationAPI gives.
create or replace function updatestatelgd(p_statelgdcode text, p_statename text) returns int language plpgsql as $$
begin
    insert into lgdstatecode (statelgdcode, statename) values (p_statelgdcode::int, p_statename)
    on conflict (statelgdcode) do update set statename = excluded.statename;
    return 1;
end $$;

create or replace function updatedistrictlgd(p_statelgdcode text, p_districtlgdcode text, p_districtname text) returns int language plpgsql as $$
begin
    insert into lgddistrictcode (statelgdcode, districtlgdcode, districtname) values (p_statelgdcode::int, p_districtlgdcode::int, p_districtname)
    on conflict (districtlgdcode) do update set statelgdcode = excluded.statelgdcode, districtname = excluded.districtname;
    return 1;
end $$;

create or replace function updateblocklgd(p_statelgdcode text, p_districtlgdcode text, p_blocklgdcode text, p_blockname text) returns int language plpgsql as $$
begin
    insert into blocklgd (statelgdcode, districtlgdcode, blocklgdcode, blockname)
    values (p_statelgdcode::int, p_districtlgdcode::int, p_blocklgdcode::int, p_blockname)
    on conflict (blocklgdcode) do update set statelgdcode = excluded.statelgdcode, districtlgdcode = excluded.districtlgdcode, blockname = excluded.blockname;
    return 1;
end $$;

create or replace function updatepanchayatlgd(p_statelgdcode text, p_districtlgdcode text, p_blocklgdcode text,
                                              p_panchayatlgdcode text, p_panchayatname text) returns int language plpgsql as $$
begin
    insert into panchayatlgd (statelgdcode, districtlgdcode, blocklgdcode, panchayatlgdcode, panchayatname)
    values (p_statelgdcode::int, p_districtlgdcode::int, p_blocklgdcode::int, p_panchayatlgdcode::int, p_panchayatname)
    on conflict (panchayatlgdcode) do update set statelgdcode = excluded.statelgdcode, districtlgdcode = excluded.districtlgdcode,
        blocklgdcode = excluded.blocklgdcode, panchayatname = excluded.panchayatname;
    return 1;
end $$;

-- Whether the user works for the customer: a customer's user (usermaster.bankcorpuser) or a user
-- mapped to customers (usercustomermapping) works for those, any other user (the bank's) for every
-- customer (the users' area keeps both).
create or replace function lms_benef_usercustomer(p_userid int, p_customerid bigint) returns boolean
language plpgsql stable as $$
declare
    v_own int := coalesce((select u.bankcorpuser from usermaster u where u.userid = p_userid), 0);
begin
    if v_own = 0 and not exists (select 1 from usercustomermapping m where m.userid = p_userid) then
        return true;
    end if;
    return p_customerid = v_own
        or exists (select 1 from usercustomermapping m where m.userid = p_userid and m.customerid = p_customerid);
end $$;

-- ---------------------------------------------------------------------------------------------
-- Beneficiary master (api/BeneficiaryMasterApi)
-- ---------------------------------------------------------------------------------------------
create table if not exists beneficiarymaster (
    beneficiaryid      serial primary key,
    customerid         int not null,
    customername       varchar(150),
    beneficiarytitle   varchar(10),
    beneficiaryname    varchar(100) not null,
    gender             varchar(1),
    birthdate          date,
    mobilenumber       varchar(10),
    email              varchar(50),
    bankname           varchar(50),
    ifsccode           varchar(11),
    bankaccountnumber  varchar(20),
    aadharnumber       varchar(12),
    statelgdcode       varchar(3),
    districtlgdcode    varchar(5),
    blocklgdcode       varchar(10),
    panchayatlgdcode   varchar(10),
    pincode            varchar(6),
    address            varchar(250),
    affidavitfilename  varchar(250),
    affidavitfilepath  varchar(500),
    isactive           varchar(2) not null default '1',
    reviewstatus       int not null default 1,
    requesttype        int not null default 1,
    isdelete           int not null default 0,
    createdby          int,
    createddate        timestamp not null default localtimestamp,
    updatedby          int,
    updateddate        timestamp
);
create index if not exists beneficiarymaster_customer_idx on beneficiarymaster (customerid, bankaccountnumber);

-- A birth date as the page or the upload sends it: yyyy-MM-dd, dd-MM-yyyy or dd/MM/yyyy.
create or replace function lms_benef_date(p text) returns date language plpgsql immutable as $$
begin
    if p is null or trim(p) = '' then return null; end if;
    if trim(p) ~ '^\d{4}-\d{2}-\d{2}' then return substr(trim(p), 1, 10)::date; end if;
    if trim(p) ~ '^\d{2}[-/]\d{2}[-/]\d{4}' then return to_date(substr(trim(p), 1, 10), 'DD-MM-YYYY'); end if;
    return to_date(trim(p), 'DD-Mon-YYYY');
end $$;

-- The rows of the beneficiary lists, with the names of their codes and users.
create or replace view beneficiarymaster_list as
select b.beneficiaryid as "BENEFICIARYID", b.beneficiaryname as "BENEFICIARYNAME", b.beneficiarytitle as "BENEFICIARYTITLE",
       b.customerid as "CUSTOMERID", b.customername as "CustomerName", b.email as "EMAIL", b.gender as "GENDER",
       b.bankname as "BANKNAME", b.bankaccountnumber as "BANKACCOUNTNUMBER", b.ifsccode as "IFSCCODE",
       b.mobilenumber as "MOBILENUMBER", b.aadharnumber as "AadharNumber", b.address as "ADDRESS",
       s.statename as "STATENAME", b.statelgdcode as "STATELGDCODE", d.districtname as "DISTRICTNAME",
       b.districtlgdcode as "DISTRICTLGDCODE", bl.blockname as "BLOCKNAME", b.blocklgdcode as "BLOCKLGDCODE",
       p.panchayatname as "PANCHAYATNAME", b.panchayatlgdcode as "PANCHAYATLGDCODE", b.birthdate as "BIRTHDATE",
       b.pincode as "PINCODE", b.affidavitfilename as "AFFIDAVITFILENAME", b.affidavitfilepath as "AFFIDAVITFILEPATH",
       b.isactive as "IsActive", b.reviewstatus as "ReviewStatus", b.requesttype::text as "RequestType",
       coalesce(b.updateddate, b.createddate) as "sortdate", b.updateddate as "updateddate",
       b.createdby as "CREATEDBY", cu.username as "CreatedName", b.updatedby as "UPDATEDBY", uu.username as "UpdatedName",
       b.isdelete, b.createddate
from beneficiarymaster b
left join lgdstatecode s on s.statelgdcode::text = b.statelgdcode
left join lgddistrictcode d on d.districtlgdcode::text = b.districtlgdcode
left join blocklgd bl on bl.blocklgdcode::text = b.blocklgdcode
left join panchayatlgd p on p.panchayatlgdcode::text = b.panchayatlgdcode
left join usermaster cu on cu.userid = b.createdby
left join usermaster uu on uu.userid = b.updatedby;

-- Inserts (p_BeneficiaryId empty or 0) or edits a beneficiary. A new one waits for the customer's
-- checker (1), an edit of an approved one too (4). The same account and IFSC twice for one
-- customer is refused. Answers Message and BeneficiaryId (0 when nothing was saved).
create or replace function udpinsertupdatebeneficiarymaster(
    p_beneficiaryid int, p_customername text, p_customerid int, p_beneficiarytitle text, p_beneficiaryname text,
    p_gender text, p_birthdate text, p_mobilenumber text, p_email text, p_bankname text, p_ifsccode text,
    p_bankaccountnumber text, p_aadharnumber text, p_statelgdcode text, p_districtlgdcode text, p_blocklgdcode text,
    p_panchayatlgdcode text, p_pincode text, p_address text, p_affidavitfilename text, p_affidavitfilepath text,
    p_isactive text, p_createdby int, p_updateby int, p_loggedinuser int, p_reviewstatus int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_id int := coalesce(p_beneficiaryid, 0);
    v_msg text;
begin
    if exists (select 1 from beneficiarymaster
               where customerid = p_customerid and bankaccountnumber = p_bankaccountnumber
                 and upper(ifsccode) = upper(p_ifsccode) and isdelete = 0 and beneficiaryid <> v_id) then
        open v_cursor for select 'Beneficiary with this Bank Account Number and IFSC Code already exists' as "Message", 0 as "BeneficiaryId";
        return;
    end if;
    if v_id = 0 then
        insert into beneficiarymaster (customerid, customername, beneficiarytitle, beneficiaryname, gender, birthdate,
            mobilenumber, email, bankname, ifsccode, bankaccountnumber, aadharnumber, statelgdcode, districtlgdcode,
            blocklgdcode, panchayatlgdcode, pincode, address, affidavitfilename, affidavitfilepath, isactive,
            reviewstatus, requesttype, createdby)
        values (p_customerid, p_customername, p_beneficiarytitle, p_beneficiaryname, p_gender, lms_benef_date(p_birthdate),
            p_mobilenumber, p_email, p_bankname, upper(p_ifsccode), p_bankaccountnumber, p_aadharnumber, p_statelgdcode,
            p_districtlgdcode, p_blocklgdcode, p_panchayatlgdcode, p_pincode, p_address, p_affidavitfilename,
            p_affidavitfilepath, coalesce(p_isactive, '1'), 1, 1, coalesce(p_loggedinuser, p_createdby))
        returning beneficiaryid into v_id;
        v_msg := 'Beneficiary details saved successfully';
    else
        update beneficiarymaster
           set customerid = p_customerid, customername = p_customername, beneficiarytitle = p_beneficiarytitle,
               beneficiaryname = p_beneficiaryname, gender = p_gender, birthdate = lms_benef_date(p_birthdate),
               mobilenumber = p_mobilenumber, email = p_email, bankname = p_bankname, ifsccode = upper(p_ifsccode),
               bankaccountnumber = p_bankaccountnumber, aadharnumber = p_aadharnumber, statelgdcode = p_statelgdcode,
               districtlgdcode = p_districtlgdcode, blocklgdcode = p_blocklgdcode, panchayatlgdcode = p_panchayatlgdcode,
               pincode = p_pincode, address = p_address,
               affidavitfilename = coalesce(p_affidavitfilename, affidavitfilename),
               affidavitfilepath = coalesce(p_affidavitfilepath, affidavitfilepath),
               isactive = coalesce(p_isactive, isactive),
               reviewstatus = case when reviewstatus = 1 then 1 else 4 end,
               requesttype = case when reviewstatus = 1 then 1 else 2 end,
               updatedby = coalesce(p_loggedinuser, p_updateby), updateddate = localtimestamp
         where beneficiaryid = v_id and isdelete = 0;
        if not found then
            open v_cursor for select 'Beneficiary not found' as "Message", 0 as "BeneficiaryId";
            return;
        end if;
        v_msg := 'Beneficiary details updated successfully';
    end if;
    open v_cursor for select v_msg as "Message", v_id as "BeneficiaryId";
end $$;

-- The list: implicit results, the page and the count of all rows that match.
create or replace function getbeneficiarymaster(
    p_flag text, p_userid int, p_pageno int, p_pagesize int, p_beneficiaryid int, p_customername text,
    p_beneficiaryname text, p_bankname text, p_accountnumber text, p_createdby text, p_createddate timestamp,
    p_requesttype int, p_status text, p_sortorder text) returns setof refcursor
language plpgsql as $$
declare
    c1 refcursor;
    c2 refcursor;
begin
    create temporary table if not exists lms_benef_page on commit drop as select * from beneficiarymaster_list where false;
    delete from lms_benef_page;
    insert into lms_benef_page
    select * from beneficiarymaster_list l
    where l.isdelete = 0 and lms_benef_usercustomer(p_userid, l."CUSTOMERID")
      and (p_beneficiaryid is null or p_beneficiaryid = 0 or l."BENEFICIARYID" = p_beneficiaryid)
      and (p_customername is null or l."CustomerName" ilike '%' || p_customername || '%')
      and (p_beneficiaryname is null or l."BENEFICIARYNAME" ilike '%' || p_beneficiaryname || '%')
      and (p_bankname is null or l."BANKNAME" ilike '%' || p_bankname || '%')
      and (p_accountnumber is null or l."BANKACCOUNTNUMBER" like '%' || p_accountnumber || '%')
      and (p_createdby is null or l."CreatedName" ilike '%' || p_createdby || '%')
      and (p_createddate is null or l.createddate::date = p_createddate::date)
      and (p_requesttype is null or l."RequestType" = p_requesttype::text)
      and (p_status is null or l."ReviewStatus"::text = p_status);
    open c1 for
        select * from lms_benef_page
        order by case when lower(coalesce(p_sortorder, 'desc')) = 'asc' then sortdate end asc,
                 sortdate desc, "BENEFICIARYID" desc
        offset case when p_pageno is null or p_pagesize is null then 0 else (greatest(p_pageno, 1) - 1) * p_pagesize end
        limit p_pagesize;
    return next c1;
    open c2 for select count(*) as "count" from lms_benef_page;
    return next c2;
end $$;

create or replace function udpgeteditedbeneficiarymasterdata(p_beneficiaryid int, p_cursor inout refcursor) language plpgsql as $$
begin
    open p_cursor for select * from beneficiarymaster_list where "BENEFICIARYID" = p_beneficiaryid and isdelete = 0;
end $$;

-- Every beneficiary of the customers the user works for, for the export.
create or replace function getbeneficiarymasterexport(p_userid int) returns setof refcursor language plpgsql as $$
declare
    c refcursor;
begin
    open c for select * from beneficiarymaster_list where isdelete = 0 and lms_benef_usercustomer(p_userid, "CUSTOMERID")
               order by sortdate desc, "BENEFICIARYID" desc;
    return next c;
end $$;

-- One review step. p_Status 2 approves, 3 rejects; p_ReviewStatus is the step the page showed,
-- so a row that moved on meanwhile is left alone.
create or replace function bulkbeneficiarymasterauthorize(p_beneficiaryid int, p_reviewstatus int, p_status int, p_userid int)
returns int language plpgsql as $$
declare
    n int;
begin
    update beneficiarymaster b
       set reviewstatus = case
               when p_status = 2 and b.reviewstatus in (1, 4) then 10
               when p_status = 2 and b.reviewstatus = 7 then 13
               when p_status = 2 and b.reviewstatus = 10 then 2
               when p_status = 2 and b.reviewstatus = 13 then 8
               when p_status = 3 and b.reviewstatus in (7, 13) then 2
               when p_status = 3 then 3
           end,
           isdelete = case when p_status = 2 and b.reviewstatus = 13 then 1 else b.isdelete end,
           isactive = case when p_status = 2 and b.reviewstatus = 13 then '0' else b.isactive end,
           updatedby = p_userid, updateddate = localtimestamp
     where b.beneficiaryid = p_beneficiaryid and b.reviewstatus = p_reviewstatus
       and b.reviewstatus in (1, 4, 7, 10, 13) and p_status in (2, 3);
    get diagnostics n = row_count;
    return n;
end $$;

-- A delete is a request (7) that the review steps carry out; a beneficiary that was never approved
-- goes at once.
create or replace function deletebeneficiarybyid(p_beneficiaryid int, p_loggedinuserid int, p_cursor inout refcursor)
language plpgsql as $$
declare
    v_status int;
begin
    select reviewstatus into v_status from beneficiarymaster where beneficiaryid = p_beneficiaryid and isdelete = 0;
    if v_status is null then
        open p_cursor for select 'Beneficiary not found' as "Message";
    elsif v_status in (1, 3) then
        update beneficiarymaster set isdelete = 1, isactive = '0', reviewstatus = 8, requesttype = 3,
               updatedby = p_loggedinuserid, updateddate = localtimestamp
         where beneficiaryid = p_beneficiaryid;
        open p_cursor for select 'Beneficiary deleted successfully' as "Message";
    elsif v_status in (7, 13) then
        open p_cursor for select 'Beneficiary delete request is already pending' as "Message";
    else
        update beneficiarymaster set reviewstatus = 7, requesttype = 3, updatedby = p_loggedinuserid, updateddate = localtimestamp
         where beneficiaryid = p_beneficiaryid;
        open p_cursor for select 'Beneficiary delete request sent for approval' as "Message";
    end if;
end $$;

create or replace function getcreatednupdatedbeneficiarymaster(p_beneficiaryid int, p_cursor inout refcursor, p_cursor2 inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select u.firstname as "FirstName", u.lastname as "LastName", to_char(b.createddate, 'DD-MM-YYYY HH12:MI AM') as "CreatedDate"
        from beneficiarymaster b join usermaster u on u.userid = b.createdby where b.beneficiaryid = p_beneficiaryid;
    open p_cursor2 for
        select u.firstname as "FirstName", u.lastname as "LastName", to_char(b.updateddate, 'DD-MM-YYYY HH12:MI AM') as "UpdatedDate"
        from beneficiarymaster b join usermaster u on u.userid = b.updatedby where b.beneficiaryid = p_beneficiaryid and b.updateddate is not null;
end $$;

create or replace function ifbeneficiaryexists(v_benaccountnumber text, v_customerid int, v_ifsccode text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select beneficiaryid as "BENEFICIARYID" from beneficiarymaster
        where bankaccountnumber = v_benaccountnumber and customerid = v_customerid
          and upper(ifsccode) = upper(v_ifsccode) and isdelete = 0
        order by beneficiaryid limit 1;
end $$;

-- The text of one element of an XML row, entities decoded.
create or replace function lms_benef_xml(p_row xml, p_name text) returns text language sql immutable as $$
    select nullif(x.v, '') from xmltable('/*' passing p_row columns v text path p_name) x
$$;

-- The rows that UploadBeneficiaryFromService checked, as <UploadBeneficiary><Rows>...</Rows>.
-- They wait for the customer's checker like a saved one. Message: the number inserted.
create or replace function udpuploadbeneficiary(v_uploadbeneficiaryxml text, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    r xml;
    n int := 0;
begin
    for r in select unnest(xpath('/UploadBeneficiary/Rows', v_uploadbeneficiaryxml::xml)) loop
        if exists (select 1 from beneficiarymaster
                   where customerid = lms_benef_xml(r, 'CustomerId')::int and isdelete = 0
                     and bankaccountnumber = lms_benef_xml(r, 'BankAccountNumber')
                     and upper(ifsccode) = upper(lms_benef_xml(r, 'IFSCCode'))) then
            continue;
        end if;
        insert into beneficiarymaster (customerid, customername, beneficiarytitle, beneficiaryname, gender, birthdate,
            email, bankname, ifsccode, bankaccountnumber, aadharnumber, mobilenumber, statelgdcode, districtlgdcode,
            address, pincode, reviewstatus, requesttype, createdby)
        values (lms_benef_xml(r, 'CustomerId')::int, lms_benef_xml(r, 'CustomerName'), lms_benef_xml(r, 'BeneficiaryTitle'),
            lms_benef_xml(r, 'BeneficiaryName'), lms_benef_xml(r, 'Gender'), lms_benef_date(lms_benef_xml(r, 'BirthDate')),
            lms_benef_xml(r, 'Email'), lms_benef_xml(r, 'BankName'), upper(lms_benef_xml(r, 'IFSCCode')),
            lms_benef_xml(r, 'BankAccountNumber'), lms_benef_xml(r, 'AadharNumber'), lms_benef_xml(r, 'MobileNumber'),
            lms_benef_xml(r, 'StateLGDCode'), lms_benef_xml(r, 'DistrictLGDCode'), lms_benef_xml(r, 'Address'),
            lms_benef_xml(r, 'PinCode'), 1, 1, v_userid);
        n := n + 1;
    end loop;
    open v_cursor for select n::text as "Message";
end $$;

-- ---------------------------------------------------------------------------------------------
-- Customers as the beneficiary pages see them (customermaster: the customers' area)
-- ---------------------------------------------------------------------------------------------
-- The active customers the user works for; MODELTYPE 1 REAT, 2 DBT through MIVIVO, 9 no MIVIVO.
create or replace function getcustomerlistforbenef(v_userid int, v_modulename text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select c.custpkid as "CUSTPKID", c.customername as "CUSTOMERNAME",
               coalesce(nullif(c.modeltype, '')::int, 2) as "MODELTYPE"
        from customermaster c
        where c.isdelete = 0 and c.status = 1 and lms_benef_usercustomer(v_userid, c.custpkid)
        order by c.customername;
end $$;

create or replace function getmodeltypebynopfms(v_customername text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select c.modeltype as "MODELTYPE" from customermaster c
        where c.customername = v_customername and c.isdelete = 0 order by c.custpkid limit 1;
end $$;

create or replace function getcustomerdetailsforbeneficiaryfile(p_customerid bigint) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select coalesce(c.intiatingpartyname, c.customername) as "INTIATINGPARTYNAME", c.customername as "CUSTOMERNAME",
               c.intiatingpartyid as "INTIATINGPARTYID"
        from customermaster c where c.custpkid = p_customerid;
    return next c;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Workflow steps of a record (approveRejectWorkflow, GetWorkFlowStatus, GetWorkflowStageNames).
-- The stages come from workflowconfig (module, customer, stage number and name, the stage to go
-- back to on a rejection, 0: rejected) and their roles from workflowconfigrole (the configuration
-- area). Stage 1 is the maker's: a record starts (I) there and waits at the next stage; each
-- approval (A) by a user holding a role of the waiting stage moves it on, past the last stage it is
-- "Approved"; a rejection (R) sends it back. With no stages for the module and customer, a record
-- waits "Pending Approval" for any user's approval, as the customers' area answered for its DSC
-- files. These procedures replace the customers' area's one-step ones of the same names (loaded
-- later): the record's state stays in its workflowrecordstatus (stagenumber: the stage it waits at,
-- 0 when done), and each step is kept in workflowaction for the lists' approval path.
-- ---------------------------------------------------------------------------------------------
create table if not exists workflowaction (
    id               serial primary key,
    modulename       varchar(150) not null,
    moduleprimarykey bigint not null,
    customerid       int,
    userid           int,
    action           varchar(1) not null,   -- I start, A approve, R reject
    stagenumber      int not null,          -- the stage acted at
    nextstage        int not null,          -- the stage it waits at afterwards; 0 done (approved or rejected)
    stagename        varchar(200) not null, -- the record's status afterwards
    createddate      timestamp not null default localtimestamp
);
create index if not exists workflowaction_record_idx on workflowaction (modulename, moduleprimarykey, id);

-- The configured stages; none when the configuration area is not loaded.
create or replace function lms_wf_stages(p_module text, p_customerid int)
returns table (stagenumber int, stagename text, afterrejection int, workflowconfigid int)
language plpgsql stable as $$
begin
    if to_regclass('workflowconfig') is null then return; end if;
    return query
    select w.workflowstagenumber, w.workflowstagename::text, w.stagenumberafterrejection, w.workflowconfigid
    from workflowconfig w join modulemaster m on m.moduleid = w.workflowmoduleid
    where m.modulename = p_module and w.customerid = coalesce(p_customerid, 0) and w.isdelete = 0
    order by w.workflowstagenumber;
end $$;

-- The stages a record goes through: the configured ones, else a maker's (1) and "Pending Approval" (2).
create or replace function lms_wf_path_stages(p_module text, p_customerid int)
returns table (stagenumber int, stagename text, afterrejection int, workflowconfigid int)
language plpgsql stable as $$
begin
    return query select * from lms_wf_stages(p_module, p_customerid);
    if not found then
        return query values (1, 'Inserted'::text, 0, 0), (2, 'Pending Approval'::text, 0, 0);
    end if;
end $$;

-- 1 when the user holds a role of the stage (any user, for a stage that is not configured).
create or replace function lms_wf_userinstage(p_workflowconfigid int, p_userid int) returns int
language plpgsql stable as $$
begin
    if coalesce(p_workflowconfigid, 0) = 0 then return 1; end if;
    return case when exists (select 1 from workflowconfigrole r join userrolemapping u on u.roleid = r.roleid
                             where r.workflowconfigid = p_workflowconfigid and u.userid = p_userid) then 1 else 0 end;
end $$;

-- Records one step and answers the record's status afterwards; null when the user may not act.
create or replace function lms_wf_act(p_module text, p_key bigint, p_customerid int, p_userid int, p_action text) returns text
language plpgsql as $$
declare
    v_wait int;
    v_next int;
    v_name text;
    v_stage record;
begin
    if p_action = 'I' then
        v_wait := 1;
    elsif p_action in ('A', 'R') then
        v_wait := coalesce((select w.stagenumber from workflowrecordstatus w
                            where w.modulename = p_module and w.moduleprimarykey = p_key), 0);
        select * into v_stage from lms_wf_path_stages(p_module, p_customerid) s where s.stagenumber = v_wait;
        if v_wait = 0 or v_stage is null or lms_wf_userinstage(v_stage.workflowconfigid, p_userid) = 0 then
            return null;
        end if;
    else
        return null;
    end if;
    if p_action = 'R' then
        v_next := coalesce(v_stage.afterrejection, 0);
    else
        select min(s.stagenumber) into v_next from lms_wf_path_stages(p_module, p_customerid) s where s.stagenumber > v_wait;
        v_next := coalesce(v_next, 0);
    end if;
    if v_next = 0 then
        v_name := case when p_action = 'R' then 'Rejected' else 'Approved' end;
    else
        select s.stagename into v_name from lms_wf_path_stages(p_module, p_customerid) s where s.stagenumber = v_next;
    end if;
    insert into workflowaction (modulename, moduleprimarykey, customerid, userid, action, stagenumber, nextstage, stagename)
    values (p_module, p_key, p_customerid, p_userid, p_action, v_wait, v_next, v_name);
    insert into workflowrecordstatus (modulename, moduleprimarykey, customerid, stagenumber, workflowstagename, lastactionby)
    values (p_module, p_key, p_customerid, v_next, v_name, p_userid)
    on conflict (modulename, moduleprimarykey) do update
       set customerid = excluded.customerid, stagenumber = excluded.stagenumber, workflowstagename = excluded.workflowstagename,
           lastactionby = excluded.lastactionby, updateddate = localtimestamp;
    return v_name;
end $$;

-- The record's steps as the lists hand them on ("action:user:stage" newest first, then
-- "|module|the stage it waits at|1 when the user holds a role of that stage"); '' when not started.
create or replace function lms_wf_path(p_module text, p_key bigint, p_customerid int, p_userid int) returns text
language plpgsql stable as $$
declare
    v_steps text;
    v_wait int;
    v_can int;
begin
    select string_agg(a.action || ':' || a.userid || ':' || a.stagenumber, ',' order by a.id desc) into v_steps
    from workflowaction a where a.modulename = p_module and a.moduleprimarykey = p_key;
    if v_steps is null then return ''; end if;
    v_wait := coalesce((select w.stagenumber from workflowrecordstatus w
                        where w.modulename = p_module and w.moduleprimarykey = p_key), 0);
    select max(lms_wf_userinstage(s.workflowconfigid, p_userid)) into v_can
    from lms_wf_path_stages(p_module, p_customerid) s where s.stagenumber = v_wait and v_wait > 0;
    return v_steps || '|' || p_module || '|' || v_wait || '|' || coalesce(v_can, 0);
end $$;

-- The rows of p_xmlData: <rows><xmldata><moduleName/><modulePrimaryKey/><userId/><aproveReject/><customerId/></xmldata>...
create or replace function lms_wf_rows(p_xmldata text)
returns table (modulename text, moduleprimarykey bigint, userid int, aprovereject text, customerid int)
language sql immutable as $$
    select x.modulename, x.moduleprimarykey, x.userid, coalesce(x.aprovereject, ''), x.customerid
    from xmltable('/rows/xmldata' passing xmlparse(document p_xmldata)
                  columns modulename text path 'moduleName', moduleprimarykey bigint path 'modulePrimaryKey',
                          userid int path 'userId', aprovereject text path 'aproveReject', customerid int path 'customerId') x
$$;

-- One step a row; answers a row a record that moved: its status now (workFlowStageName) and the
-- stage it waits at (0 when done).
create or replace function approverejectworkflow(p_xmldata text) returns setof refcursor
language plpgsql as $$
declare
    r record;
    v_name text;
    c refcursor;
begin
    create temporary table if not exists lms_wf_result (modulename text, moduleprimarykey bigint, workflowstagename text,
                                                        workflowstagenumber int) on commit drop;
    delete from lms_wf_result;
    for r in select * from lms_wf_rows(p_xmldata) loop
        v_name := lms_wf_act(r.modulename, r.moduleprimarykey, r.customerid, r.userid, r.aprovereject);
        if v_name is not null then
            insert into lms_wf_result
            select r.modulename, r.moduleprimarykey, v_name, w.stagenumber from workflowrecordstatus w
            where w.modulename = r.modulename and w.moduleprimarykey = r.moduleprimarykey;
        end if;
    end loop;
    open c for select modulename as "moduleName", moduleprimarykey as "modulePrimaryKey",
                      workflowstagename as "workFlowStageName", workflowstagenumber as "workFlowStageNumber"
               from lms_wf_result;
    return next c;
end $$;

-- A row with modulePrimaryKey: that record's status, with its stage's button names and customer
-- (the account workflow reads them). A row without: the configured stages of the
-- module for the customer when the user holds a role of the first (maker's) one, none when the user
-- may not start a record.
create or replace function getworkflowstatus(p_xmldata text) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select r.modulename as "moduleName", r.moduleprimarykey as "modulePrimaryKey",
               w.workflowstagename::text as "workFlowStageName", w.stagenumber as "workFlowStageNumber",
               g.approvebuttonname::text as "APPROVEBUTTONNAME", g.rejectbuttonname::text as "REJECTBUTTONNAME",
               coalesce(w.customerid, r.customerid, 0) as "customerid"
        from lms_wf_rows(p_xmldata) r
        join workflowrecordstatus w on w.modulename = r.modulename and w.moduleprimarykey = r.moduleprimarykey
        left join lateral (select f.workflowconfigid from lms_wf_stages(r.modulename, coalesce(w.customerid, r.customerid)) f
                           where f.stagenumber = w.stagenumber limit 1) s on true
        left join workflowconfig g on g.workflowconfigid = s.workflowconfigid
        union all
        select r.modulename, null, s.stagename, s.stagenumber, g.approvebuttonname::text, g.rejectbuttonname::text,
               coalesce(r.customerid, 0)
        from lms_wf_rows(p_xmldata) r cross join lateral lms_wf_stages(r.modulename, r.customerid) s
        left join workflowconfig g on g.workflowconfigid = s.workflowconfigid
        where r.moduleprimarykey is null
          and lms_wf_userinstage((select f.workflowconfigid from lms_wf_stages(r.modulename, r.customerid) f
                                  order by f.stagenumber limit 1), r.userid) = 1;
    return next c;
end $$;

-- The statuses a record of the module can have: its stages' names, then Approved and Rejected.
create or replace function getworkflowstagenames(p_modulename text) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    if to_regclass('workflowconfig') is null then
        open c for select n as "workFlowStageName" from (values ('Pending Approval'), ('Approved'), ('Rejected')) v(n);
        return next c;
        return;
    end if;
    open c for
        select n as "workFlowStageName" from (
            select w.workflowstagename::text as n, min(w.workflowstagenumber) as o
            from workflowconfig w join modulemaster m on m.moduleid = w.workflowmoduleid
            where m.modulename = p_modulename and w.isdelete = 0 and w.workflowstagenumber > 1
            group by w.workflowstagename
            union all select 'Pending Approval', 999 union all select 'Approved', 1000 union all select 'Rejected', 1001) s
        order by o, n;
    return next c;
end $$;

-- ---------------------------------------------------------------------------------------------
-- MIVIVO beneficiaries (api/BenefApi): the records sent to CPSMS through MIVIVO, with the
-- fields of its BeneficiaryData request. status is the workflow stage (approveRejectWorkflow),
-- then "Pushed to mivivo queue" once Execute has written its file (fileid, batchid).
-- cstmrpurpcd: A add, U update, D delete (the request sent).
-- ---------------------------------------------------------------------------------------------
create table if not exists beneficiary (
    beneficiaryid  serial primary key,
    customerid     bigint not null,
    orgidcd        varchar(100), orgidnm varchar(200), orgidschmecd varchar(25), cstmrpurpcd varchar(1),
    cstmrprtryid   varchar(100), cpsmsid varchar(50), tp varchar(10), titl varchar(10), nm varchar(100),
    nmreglang      varchar(200), adrline1 varchar(150), adrline2 varchar(50), adrline3 varchar(50),
    lctncd varchar(12), twncd varchar(12), blokcd varchar(12), subdvsncd varchar(12), dstcd varchar(5),
    prvccd varchar(3), ctrycd varchar(3), pstcd varchar(6), gendr varchar(1), birthdt date,
    reltncd varchar(1), reltnnm varchar(100), reltnnmreglang varchar(200), ctg varchar(20), rlg varchar(20),
    yrofps varchar(4), phnenb varchar(10), mobnb varchar(10), emailadr varchar(200), bicfi varchar(100),
    brnchid varchar(11), bban varchar(35), sose varchar(12),
    fileid         int not null default 0,
    isexecuted     int not null default 0,
    status         varchar(100),
    batchid        varchar(50),
    mivivoerrors   text,            -- MIVIVO's reasons for refusing the record, '|' between them
    isdelete       int not null default 0,
    userid         int,
    createddate    timestamp not null default localtimestamp,
    updatedby      int,
    updateddate    timestamp
);
create index if not exists beneficiary_customer_idx on beneficiary (customerid);

-- What each change of a beneficiary asked for, as the page sent it.
create table if not exists beneficiaryaudittrail (
    auditid       serial primary key,
    beneficiaryid int not null,
    data          xml not null,
    userid        int,
    createddate   timestamp not null default localtimestamp
);
create index if not exists beneficiaryaudittrail_idx on beneficiaryaudittrail (beneficiaryid);

-- Banks and branches by IFSC (ValidateIFSC, the MIVIVO bank list): a lookup, with the branches of
-- the bank gateway stand-in's IFSC directory.
create table if not exists ifscmaster (
    ifsccode   varchar(11) primary key,
    bankname   varchar(100) not null,
    branchname varchar(100),
    city       varchar(100)
);
insert into ifscmaster (ifsccode, bankname, branchname, city) values
    ('LMSB0000001', 'LMS Bank', 'Fort', 'Mumbai'),
    ('LMSB0000002', 'LMS Bank', 'Shivaji Nagar', 'Pune'),
    ('ABCD0001001', 'ABCD Bank', 'Nariman Point', 'Mumbai'),
    ('PQRS0002002', 'PQRS Cooperative Bank', 'Sitabuldi', 'Nagpur'),
    ('SBIN0000300', 'State Bank of India', 'Mumbai Main', 'Mumbai'),
    ('SBIN0001234', 'State Bank of India', 'Pune Camp', 'Pune'),
    ('HDFC0000001', 'HDFC Bank', 'Fort', 'Mumbai'),
    ('ICIC0000002', 'ICICI Bank', 'Bandra Kurla', 'Mumbai'),
    ('UTIB0000003', 'Axis Bank', 'Worli', 'Mumbai'),
    ('BKID0000150', 'Bank of India', 'Shivajinagar', 'Pune')
on conflict do nothing;

-- 1 when the IFSC is known, else 0.
create or replace function validateifsc(v_ifsc text) returns setof refcursor language plpgsql as $$
declare
    c refcursor;
begin
    open c for select case when exists (select 1 from ifscmaster where ifsccode = upper(trim(v_ifsc))) then 1 else 0 end as "IsValid";
    return next c;
end $$;

create or replace function getmivivobankdetails() returns setof refcursor language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select bankname as "BankName", min(ifsccode) as "IFSCCode", left(min(ifsccode), 4) as "BankCode"
        from ifscmaster group by bankname order by bankname;
    return next c;
end $$;

-- The beneficiaries of the customers the user works for, as the BenefApi lists read them, with
-- their workflow steps for the user.
create or replace function lms_benef_rows(p_userid int)
returns table ("BeneficiaryId" int, "OrgIdCd" text, "OrgIdNm" text, "OrgIdSchmeCd" text, "CstmrPurpCd" text,
    "CstmrPrTryId" text, "CPSMSId" text, "Tp" text, "Titl" text, "Nm" text, "NmRegLang" text, "AdrLine1" text,
    "AdrLine2" text, "AdrLine3" text, "LctnCd" text, "TwnCd" text, "BlokCd" text, "SubDvsnCd" text, "DstCd" text,
    "PrvcCd" text, "CtryCd" text, "PstCd" text, "Gendr" text, "BirthDt" date, "ReltnCd" text, "ReltnNm" text,
    "ReltnNmRegLang" text, "Ctg" text, "Rlg" text, "YrOfPs" text, "PhneNb" text, "MobNb" text, "EmailAdr" text,
    "BICFI" text, "BrnchId" text, "BBAN" text, "SOSE" text, "isExecuted" int, "userId" int, "actionuserids" text,
    "status" text, "MODELTYPE" text, "batchId" text, "CustomerId" bigint, "CustomerName" text, "FileId" int,
    sortdate timestamp)
language plpgsql stable as $$
begin
    return query
    select b.beneficiaryid, b.orgidcd::text, b.orgidnm::text, b.orgidschmecd::text, b.cstmrpurpcd::text, b.cstmrprtryid::text,
           b.cpsmsid::text, b.tp::text, b.titl::text, b.nm::text, b.nmreglang::text, b.adrline1::text, b.adrline2::text,
           b.adrline3::text, b.lctncd::text, b.twncd::text, b.blokcd::text, b.subdvsncd::text, b.dstcd::text, b.prvccd::text,
           b.ctrycd::text, b.pstcd::text, b.gendr::text, b.birthdt, b.reltncd::text, b.reltnnm::text, b.reltnnmreglang::text,
           b.ctg::text, b.rlg::text, b.yrofps::text, b.phnenb::text, b.mobnb::text, b.emailadr::text, b.bicfi::text,
           b.brnchid::text, b.bban::text, b.sose::text, b.isexecuted, b.userid,
           lms_wf_path('Beneficiaries', b.beneficiaryid, b.customerid::int, p_userid),
           b.status::text, coalesce(nullif(c.modeltype, ''), '2')::text, b.batchid::text, b.customerid,
           c.customername::text, b.fileid, coalesce(b.updateddate, b.createddate)
    from beneficiary b left join customermaster c on c.custpkid = b.customerid
    where b.isdelete = 0 and lms_benef_usercustomer(p_userid, b.customerid);
end $$;

-- "AllChecked,x,y": every row but x and y; "AllUnchecked,x,y" or "x,y": only x and y; "-1": none.
create or replace function lms_benef_selected(p_ids text, p_id int) returns boolean language plpgsql immutable as $$
declare
    v_parts text[] := string_to_array(coalesce(p_ids, ''), ',');
begin
    if p_ids is null or p_ids = '' then return true; end if;
    if v_parts[1] = 'AllChecked' then return not (p_id::text = any (v_parts[2:])); end if;
    return p_id::text = any (v_parts);
end $$;

-- Adds, lists and picks MIVIVO beneficiaries (p_Action: add, update, delete, Execute,
-- ApproveReject, anything else lists). add inserts the row (p_LastInsertedIdentity); update has
-- had its fields written by UPDATEBeneficiary and delete marks the request D: each starts the
-- workflow again (the caller). Execute gives the selected rows approved and not yet written to a
-- file (not for model 9, which has no MIVIVO); ApproveReject the selected rows. The list is the
-- page of the rows that the filters keep, newest first, with the count of them all.
create or replace function addbeneficiary(
    p_orgidcd text, p_orgidnm text, p_orgidschmecd text, p_cstmrpurpcd text, p_cstmrprtryid text, p_cpsmsid text,
    p_tp text, p_titl text, p_nm text, p_nmreglang text, p_adrline1 text, p_adrline2 text, p_adrline3 text,
    p_lctncd text, p_twncd text, p_blokcd text, p_subdvsncd text, p_dstcd text, p_prvccd text, p_ctrycd text,
    p_pstcd text, p_gendr text, p_birthdt timestamp, p_reltncd text, p_reltnnm text, p_reltnnmreglang text,
    p_ctg text, p_rlg text, p_yrofps text, p_phnenb text, p_mobnb text, p_emailadr text, p_bicfi text,
    p_brnchid text, p_bban text, p_sose text, p_userid int, p_batchid int, p_action text, p_beneficiaryid int,
    p_customerid bigint, p_pageno int, p_pagesize int, p_sortvalue text, p_filtercustomer text, p_filterorgidnm text,
    p_filterorgidschmecd text, p_filtercstmrprtryid text, p_filtercpsmsid text, p_filternm text, p_filterstatus text,
    p_ids text, p_canusercreate int,
    out p_totalnoofrecords int, out p_lastinsertedidentity int, out p_result refcursor)
language plpgsql as $$
begin
    if p_action = 'add' then
        insert into beneficiary (customerid, orgidcd, orgidnm, orgidschmecd, cstmrpurpcd, cstmrprtryid, cpsmsid, tp, titl, nm,
            nmreglang, adrline1, adrline2, adrline3, lctncd, twncd, blokcd, subdvsncd, dstcd, prvccd, ctrycd, pstcd, gendr,
            birthdt, reltncd, reltnnm, reltnnmreglang, ctg, rlg, yrofps, phnenb, mobnb, emailadr, bicfi, brnchid, bban, sose,
            status, userid)
        values (p_customerid, p_orgidcd, p_orgidnm, p_orgidschmecd, case when p_cpsmsid is null then 'A' else 'U' end,
            p_cstmrprtryid, p_cpsmsid, p_tp, p_titl, p_nm, p_nmreglang, p_adrline1, p_adrline2, p_adrline3, p_lctncd, p_twncd,
            p_blokcd, p_subdvsncd, p_dstcd, p_prvccd, p_ctrycd, p_pstcd, p_gendr, p_birthdt::date, p_reltncd, p_reltnnm,
            p_reltnnmreglang, p_ctg, p_rlg, p_yrofps, p_phnenb, p_mobnb, p_emailadr, p_bicfi, p_brnchid, p_bban, p_sose,
            'Inserted', p_userid)
        returning beneficiaryid into p_lastinsertedidentity;
    elsif p_action in ('update', 'delete') then
        update beneficiary set cstmrpurpcd = p_cstmrpurpcd, isexecuted = 0, updatedby = p_userid, updateddate = localtimestamp
         where beneficiaryid = p_beneficiaryid;
        p_lastinsertedidentity := p_beneficiaryid;
    end if;

    create temporary table if not exists lms_benef_list on commit drop as select * from lms_benef_rows(0) where false;
    delete from lms_benef_list;
    if p_action = 'Execute' then
        insert into lms_benef_list select * from lms_benef_rows(p_userid) r
        where lms_benef_selected(p_ids, r."BeneficiaryId") and r.status = 'Approved' and r."isExecuted" = 0 and r."MODELTYPE" <> '9';
    elsif p_action = 'ApproveReject' then
        insert into lms_benef_list select * from lms_benef_rows(p_userid) r
        where lms_benef_selected(p_ids, r."BeneficiaryId") and r.status not in ('Approved', 'Rejected', 'Pushed to mivivo queue')
          and (p_filtercustomer is null or r."CustomerName" ilike '%' || p_filtercustomer || '%')
          and (p_filterstatus is null or r.status = p_filterstatus);
    else
        insert into lms_benef_list select * from lms_benef_rows(p_userid) r
        where (p_customerid is null or p_customerid = 0 or p_action in ('add', 'update', 'delete') or r."CustomerId" = p_customerid)
          and (p_filtercustomer is null or r."CustomerName" ilike '%' || p_filtercustomer || '%')
          and (p_filterorgidnm is null or r."OrgIdNm" ilike '%' || p_filterorgidnm || '%')
          and (p_filterorgidschmecd is null or r."OrgIdSchmeCd" ilike '%' || p_filterorgidschmecd || '%')
          and (p_filtercstmrprtryid is null or r."CstmrPrTryId" ilike '%' || p_filtercstmrprtryid || '%')
          and (p_filtercpsmsid is null or r."CPSMSId" ilike '%' || p_filtercpsmsid || '%')
          and (p_filternm is null or r."Nm" ilike '%' || p_filternm || '%')
          and (p_filterstatus is null or r.status = p_filterstatus)
          and (p_action not in ('add', 'update', 'delete') or r."BeneficiaryId" = p_lastinsertedidentity
               or (p_filtercustomer is null and p_filternm is null and p_filterstatus is null));
    end if;
    select count(*) into p_totalnoofrecords from lms_benef_list;
    if p_action in ('Execute', 'ApproveReject') then
        open p_result for select * from lms_benef_list order by "BeneficiaryId";
    else
        open p_result for
            select * from lms_benef_list
            order by case when p_action in ('add', 'update', 'delete') and "BeneficiaryId" = p_lastinsertedidentity then 0 else 1 end,
                     case when lower(coalesce(p_sortvalue, '')) like '%asc%' then sortdate end asc,
                     sortdate desc, "BeneficiaryId" desc
            offset (greatest(coalesce(p_pageno, 1), 1) - 1) * coalesce(nullif(p_pagesize, 0), 5)
            limit coalesce(nullif(p_pagesize, 0), 5);
    end if;
end $$;

-- Writes the rows that the caller hands back (its changes and the status, file and batch that the
-- workflow and Execute gave them). p_xmlData: <rows><xmldata><BeneficiaryId/>...<Status/>...</xmldata>.
create or replace function updatebeneficiary(p_xmldata text) returns int language plpgsql as $$
declare
    r xml;
    n int := 0;
    v_status text;
begin
    for r in select unnest(xpath('/rows/xmldata', p_xmldata::xml)) loop
        v_status := lms_benef_xml(r, 'Status');
        update beneficiary set
            orgidcd = lms_benef_xml(r, 'OrgIdCd'), orgidnm = lms_benef_xml(r, 'OrgIdNm'), orgidschmecd = lms_benef_xml(r, 'OrgIdSchmeCd'),
            cstmrpurpcd = coalesce(lms_benef_xml(r, 'CstmrPurpCd'), cstmrpurpcd), cstmrprtryid = lms_benef_xml(r, 'CstmrPrTryId'),
            cpsmsid = lms_benef_xml(r, 'CPSMSId'), tp = lms_benef_xml(r, 'Tp'), titl = lms_benef_xml(r, 'Titl'), nm = lms_benef_xml(r, 'Nm'),
            nmreglang = lms_benef_xml(r, 'NmRegLang'), adrline1 = lms_benef_xml(r, 'AdrLine1'), adrline2 = lms_benef_xml(r, 'AdrLine2'),
            adrline3 = lms_benef_xml(r, 'AdrLine3'), lctncd = lms_benef_xml(r, 'LctnCd'), twncd = lms_benef_xml(r, 'TwnCd'),
            blokcd = lms_benef_xml(r, 'BlokCd'), subdvsncd = lms_benef_xml(r, 'SubDvsnCd'), dstcd = lms_benef_xml(r, 'DstCd'),
            prvccd = lms_benef_xml(r, 'PrvcCd'), ctrycd = lms_benef_xml(r, 'CtryCd'), pstcd = lms_benef_xml(r, 'PstCd'),
            gendr = lms_benef_xml(r, 'Gendr'), birthdt = lms_benef_date(lms_benef_xml(r, 'BirthDt')), reltncd = lms_benef_xml(r, 'ReltnCd'),
            reltnnm = lms_benef_xml(r, 'ReltnNm'), reltnnmreglang = lms_benef_xml(r, 'ReltnNmRegLang'), ctg = lms_benef_xml(r, 'Ctg'),
            rlg = lms_benef_xml(r, 'Rlg'), yrofps = lms_benef_xml(r, 'YrOfPs'), phnenb = lms_benef_xml(r, 'PhneNb'),
            mobnb = lms_benef_xml(r, 'MobNb'), emailadr = lms_benef_xml(r, 'EmailAdr'), bicfi = lms_benef_xml(r, 'BICFI'),
            brnchid = lms_benef_xml(r, 'BrnchId'), bban = lms_benef_xml(r, 'BBAN'), sose = lms_benef_xml(r, 'SOSE'),
            fileid = coalesce(lms_benef_xml(r, 'fileId')::int, fileid),
            status = coalesce(v_status, status),
            isexecuted = case when v_status = 'Pushed to mivivo queue' then 1 else coalesce(lms_benef_xml(r, 'isExecuted')::int, isexecuted) end,
            batchid = lms_benef_xml(r, 'batchId'),
            updatedby = lms_benef_xml(r, 'userId')::int, updateddate = localtimestamp
        where beneficiaryid = lms_benef_xml(r, 'BeneficiaryId')::int;
        n := n + 1;
    end loop;
    return n;
end $$;

create or replace function addbeneficiarytoaudittrail(p_xmldata text) returns int language plpgsql as $$
declare
    r xml;
    n int := 0;
begin
    for r in select unnest(xpath('/rows/xmldata', p_xmldata::xml)) loop
        insert into beneficiaryaudittrail (beneficiaryid, data, userid)
        values (lms_benef_xml(r, 'BeneficiaryId')::int, r, lms_benef_xml(r, 'userId')::int);
        n := n + 1;
    end loop;
    return n;
end $$;

-- The rows that UploadBenefFromService checked (<UploadBenef><Rows>...</Rows>): each is added and
-- starts its workflow like one added on the page. Message: the number added.
create or replace function udpuploadbenef(v_uploadbenefxml text, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    r xml;
    n int := 0;
    v_id int;
    v_customer int;
begin
    for r in select unnest(xpath('/UploadBenef/Rows', v_uploadbenefxml::xml)) loop
        v_customer := lms_benef_xml(r, 'CustomerId')::int;
        insert into beneficiary (customerid, cpsmsid, orgidcd, orgidnm, orgidschmecd, cstmrpurpcd, cstmrprtryid, tp, titl, nm,
            nmreglang, adrline1, adrline2, adrline3, lctncd, twncd, blokcd, subdvsncd, dstcd, prvccd, ctrycd, pstcd, gendr,
            birthdt, reltncd, reltnnm, reltnnmreglang, ctg, rlg, yrofps, phnenb, mobnb, emailadr, bicfi, brnchid, bban, sose,
            status, userid)
        values (v_customer, lms_benef_xml(r, 'CPSMSId'), lms_benef_xml(r, 'OrgIdCd'), lms_benef_xml(r, 'OrgIdNm'),
            lms_benef_xml(r, 'OrgIdSchmeCd'), case when lms_benef_xml(r, 'CPSMSId') is null then 'A' else 'U' end,
            lms_benef_xml(r, 'CstmrPrTryId'), lms_benef_xml(r, 'Tp'), lms_benef_xml(r, 'Titl'), lms_benef_xml(r, 'Nm'),
            lms_benef_xml(r, 'NmRegLang'), lms_benef_xml(r, 'AdrLine1'), lms_benef_xml(r, 'AdrLine2'), lms_benef_xml(r, 'AdrLine3'),
            lms_benef_xml(r, 'LctnCd'), lms_benef_xml(r, 'TwnCd'), lms_benef_xml(r, 'BlokCd'), lms_benef_xml(r, 'SubDvsnCd'),
            lms_benef_xml(r, 'DstCd'), lms_benef_xml(r, 'PrvcCd'), lms_benef_xml(r, 'CtryCd'), lms_benef_xml(r, 'PstCd'),
            lms_benef_xml(r, 'Gendr'), lms_benef_date(lms_benef_xml(r, 'BirthDt')), lms_benef_xml(r, 'ReltnCd'),
            lms_benef_xml(r, 'ReltnNm'), lms_benef_xml(r, 'ReltnNmRegLang'), lms_benef_xml(r, 'Ctg'), lms_benef_xml(r, 'Rlg'),
            lms_benef_xml(r, 'YrOfPs'), lms_benef_xml(r, 'PhneNb'), lms_benef_xml(r, 'MobNb'), lms_benef_xml(r, 'EmailAdr'),
            lms_benef_xml(r, 'BICFI'), lms_benef_xml(r, 'BrnchId'), lms_benef_xml(r, 'BBAN'), lms_benef_xml(r, 'SOSE'),
            'Inserted', v_userid)
        returning beneficiaryid into v_id;
        update beneficiary set status = lms_wf_act('Beneficiaries', v_id, v_customer, v_userid, 'I') where beneficiaryid = v_id;
        n := n + 1;
    end loop;
    open v_cursor for select n::text as "Message";
end $$;

-- The customer's beneficiaries that payments may go to: approved ones.
create or replace function getcustomgetbeneficiaryforpayments(v_customerid bigint) returns setof refcursor language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select b.beneficiaryid::text as "beneficiaryId", b.nm as "beneficiaryName", b.cpsmsid as "CPSMSId",
               b.bicfi as "bankName", b.brnchid as "ifscCode", b.bban as "accountNumber", b.sose as "aadhaarNumber",
               b.mobnb as "mobileNumber", b.status as "status"
        from beneficiary b
        where b.customerid = v_customerid and b.isdelete = 0 and b.cstmrpurpcd <> 'D'
          and b.status in ('Approved', 'Pushed to mivivo queue')
        order by b.nm;
    return next c;
end $$;

-- MIVIVO's reasons for refusing the beneficiary, numbered.
create or replace function downloadbeneficiarymivivoerrors(v_beneficiaryid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select e.rn as "RN", trim(e.item) as "ITEM"
        from beneficiary b, unnest(string_to_array(b.mivivoerrors, '|')) with ordinality as e(item, rn)
        where b.beneficiaryid = v_beneficiaryid and trim(e.item) <> ''
        order by e.rn;
end $$;

-- The IFSC of an account of the bank's core banking (finaclegam: the accounts' area), by number.
create or replace function getbenefaccounddetails(v_accountnumber text, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select f.ifsc_code as "IFSC_CODE", f.acct_name as "ACCT_NAME" from finaclegam f where f.foracid = trim(v_accountnumber);
end $$;
