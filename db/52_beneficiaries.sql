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
-- LGD lookups (Local Government Directory codes). UpdateLGDCode refreshes them from MIVIVO's
-- LocationAPI; a few are seeded so that the lists and the uploads' checks work without it.
-- ---------------------------------------------------------------------------------------------
create table if not exists statelgd (
    statelgdcodeid serial primary key,
    statelgdcode   int not null unique,
    statename      varchar(100) not null
);

create table if not exists districtlgd (
    districtlgdcodeid serial primary key,
    statelgdcode      int not null,
    districtlgdcode   int not null unique,
    districtname      varchar(100) not null
);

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

insert into statelgd (statelgdcode, statename) values (27, 'Maharashtra'), (24, 'Gujarat'), (29, 'Karnataka')
on conflict do nothing;
insert into districtlgd (statelgdcode, districtlgdcode, districtname) values
    (27, 521, 'Pune'), (27, 519, 'Mumbai'), (24, 438, 'Ahmadabad'), (29, 572, 'Bengaluru Urban')
on conflict do nothing;
insert into blocklgd (statelgdcode, districtlgdcode, blocklgdcode, blockname) values
    (27, 521, 4240, 'Haveli'), (27, 521, 4241, 'Mulshi')
on conflict do nothing;
insert into panchayatlgd (statelgdcode, districtlgdcode, blocklgdcode, panchayatlgdcode, panchayatname) values
    (27, 521, 4240, 181234, 'Wagholi'), (27, 521, 4241, 181301, 'Paud')
on conflict do nothing;
insert into villagelgd (villagelgdcode, villagename) values (556101, 'Wagholi'), (556102, 'Paud') on conflict do nothing;
insert into townlgd (townlgdcode, townname) values (802001, 'Pune (M Corp.)') on conflict do nothing;
insert into tehsillgd (tehsillgdcode, tehsilname) values (4240, 'Haveli'), (4241, 'Mulshi') on conflict do nothing;

create or replace function getstatecodelist(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select statelgdcodeid as "statelgdcodeid", statename as "statename", statelgdcode as "statelgdcode"
        from statelgd order by statename;
end $$;

create or replace function getdistrictcodelist(v_statelgdcode int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select districtlgdcodeid as "districtlgdcodeid", districtname as "districtname", districtlgdcode as "districtlgdcode"
        from districtlgd where statelgdcode = v_statelgdcode order by districtname;
end $$;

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
        select blocklgdcodeid as "blocklgdcodeid", blockname as "blockname", blocklgdcode as "blocklgdcode"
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
    insert into statelgd (statelgdcode, statename) values (p_statelgdcode::int, p_statename)
    on conflict (statelgdcode) do update set statename = excluded.statename;
    return 1;
end $$;

create or replace function updatedistrictlgd(p_statelgdcode text, p_districtlgdcode text, p_districtname text) returns int language plpgsql as $$
begin
    insert into districtlgd (statelgdcode, districtlgdcode, districtname) values (p_statelgdcode::int, p_districtlgdcode::int, p_districtname)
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
left join statelgd s on s.statelgdcode::text = b.statelgdcode
left join districtlgd d on d.districtlgdcode::text = b.districtlgdcode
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
    where l.isdelete = 0
      and (p_beneficiaryid is null or p_beneficiaryid = 0 or l."BENEFICIARYID" = p_beneficiaryid)
      and (p_customername is null or l."CustomerName" ilike '%' || p_customername || '%')
      and (p_beneficiaryname is null or l."BENEFICIARYNAME" ilike '%' || p_beneficiaryname || '%')
      and (p_bankname is null or l."BANKNAME" ilike '%' || p_bankname || '%')
      and (p_accountnumber is null or l."BANKACCOUNTNUMBER" like '%' || p_accountnumber || '%')
      and (p_createdby is null or l."CreatedName" ilike '%' || p_createdby || '%')
      and (p_createddate is null or l.createddate::date = p_createddate::date)
      and (p_requesttype is null or l."RequestType" = p_requesttype::text)
      and (p_status is null or l."ReviewStatus"::text = p_status)
      and (coalesce(p_flag, 'Get') <> 'Pending' or l."ReviewStatus" in (1, 4, 7, 10, 13));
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

-- Every beneficiary that the user may see, for the export.
create or replace function getbeneficiarymasterexport(p_userid int) returns setof refcursor language plpgsql as $$
declare
    c refcursor;
begin
    open c for select * from beneficiarymaster_list where isdelete = 0 order by sortdate desc, "BENEFICIARYID" desc;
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
    select nullif((xpath('string(' || p_name || ')', p_row))[1]::text, '')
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
-- Uploaded files (ImportOracBAL: InsertImportData, GetImportFileData, UpdateImportData)
-- ---------------------------------------------------------------------------------------------
create table if not exists importdetails (
    importid           serial primary key,
    filename           varchar(300) not null,
    originalfilename   varchar(300),
    mastername         varchar(50) not null,
    downloadfolderpath varchar(500),
    customerid         int,
    schemeid           int,
    billid             int,
    totalcount         int,
    failuredetail      varchar(500),
    status             varchar(20) not null default 'Uploaded',
    importedby         int,
    importeddate       timestamp not null default localtimestamp,
    updatedby          int,
    updateddate        timestamp
);
create index if not exists importdetails_user_idx on importdetails (importedby, mastername);

create or replace function udpinsertimportdetails(v_filename text, v_importedby int, v_originalfilename text, v_mastername text,
    v_importid inout refcursor, v_downloadfolderpath text, v_customerid int, v_schemeid int, v_billid int)
language plpgsql as $$
declare
    v_id int;
begin
    insert into importdetails (filename, originalfilename, mastername, downloadfolderpath, customerid, schemeid, billid, importedby)
    values (v_filename, v_originalfilename, v_mastername, v_downloadfolderpath, v_customerid, v_schemeid, v_billid, v_importedby)
    returning importid into v_id;
    open v_importid for select v_id as "currentId";
end $$;

-- The user's uploads of one kind, newest first.
create or replace function udpgetimportfiledata(v_userid int, v_mastertype text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select i.importid as "ImportId", i.filename as "FileName", i.originalfilename as "OriginalFileName",
               i.mastername as "MasterName", i.totalcount as "TotalCount", i.failuredetail as "FailureDetail",
               i.status as "Status", coalesce(u.username, '') as "ImportedBy",
               to_char(i.importeddate, 'DD-MM-YYYY HH12:MI AM') as "ImportedDate"
        from importdetails i left join usermaster u on u.userid = i.importedby
        where i.importedby = v_userid and i.mastername = v_mastertype
        order by i.importid desc;
end $$;

-- The outcome of an upload: the error file (blank when none) and the number of rows. The file name
-- that the callers pass is the upload's name with a time stamp, not a file; the stored one stays.
create or replace function udpupdateimportdata(v_filename text, v_updatedby int, v_failuredetail text, v_totalcount int, v_importid int)
returns int language plpgsql as $$
begin
    update importdetails
       set failuredetail = nullif(trim(coalesce(v_failuredetail, '')), ''),
           totalcount = v_totalcount,
           status = case when nullif(trim(coalesce(v_failuredetail, '')), '') is null then 'Imported' else 'Failed' end,
           updatedby = v_updatedby, updateddate = localtimestamp
     where importid = v_importid;
    return 1;
end $$;
