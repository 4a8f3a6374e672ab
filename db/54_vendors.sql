-- Vendors: api/VendorBeneficiaryMasterApi (the vendor beneficiary master page) and api/VndrApi
-- (the vendors registered with MIVIVO, their bank accounts, workflow, registration files, upload).
--
-- Vendor beneficiaries are rows of the beneficiary master (beneficiarymaster, 52_beneficiaries.sql):
-- the code checks, authorizes (BulkBeneficiaryMasterAuthorize) and uploads (UDPUploadBeneficiary)
-- them with the beneficiary master's own procedures, by the same ids, so the vendor procedures
-- below read and write that table and answer in the vendor page's words.
--
-- MIVIVO vendors (VndrApi): status is the workflow stage (approveRejectWorkflow, module "Vendor"),
-- then "Pushed to mivivo queue" once Execute has written the registration file (fileid, batchid).
-- cd: A add, U update, D delete (the request sent to MIVIVO).

-- ---------------------------------------------------------------------------------------------
-- Vendor beneficiary master (api/VendorBeneficiaryMasterApi)
-- ---------------------------------------------------------------------------------------------
-- "Beneficiary ..." of the beneficiary master's answers, as the vendor page says it.
create or replace function lms_vndr_words(p text) returns text language sql immutable as $$
    select case when p like 'Beneficiary%' then 'Vendor ' || p else p end
$$;

-- The list: implicit results, the page and the count of all rows that match.
create or replace function getvendorbeneficiarymaster(
    p_flag text, p_userid int, p_pageno int, p_pagesize int, p_beneficiaryid int, p_customername text,
    p_beneficiaryname text, p_bankname text, p_accountnumber text, p_createdby text, p_createddate timestamp,
    p_requesttype int, p_status text, p_sortorder text) returns setof refcursor
language plpgsql as $$
begin
    return query select * from getbeneficiarymaster(p_flag, p_userid, p_pageno, p_pagesize, p_beneficiaryid, p_customername,
        p_beneficiaryname, p_bankname, p_accountnumber, p_createdby, p_createddate, p_requesttype, p_status, p_sortorder);
end $$;

create or replace function udpgeteditedvendorbeneficiarymasterdata(p_beneficiaryid int, p_cursor inout refcursor) language plpgsql as $$
begin
    open p_cursor for select * from beneficiarymaster_list where "BENEFICIARYID" = p_beneficiaryid and isdelete = 0;
end $$;

-- Called with no cursor parameter: every vendor beneficiary the user may see is the implicit result.
create or replace function getvendorbeneficiarymasterexport(p_userid int) returns setof refcursor language plpgsql as $$
begin
    return query select * from getbeneficiarymasterexport(p_userid);
end $$;

-- Saves as the beneficiary master does (the same checks); answers Message and BeneficiaryId.
create or replace function udpinsertupdatevendorbeneficiarymaster(
    p_beneficiaryid int, p_customername text, p_customerid int, p_beneficiarytitle text, p_beneficiaryname text,
    p_gender text, p_birthdate text, p_mobilenumber text, p_email text, p_bankname text, p_ifsccode text,
    p_bankaccountnumber text, p_aadharnumber text, p_statelgdcode text, p_districtlgdcode text, p_blocklgdcode text,
    p_panchayatlgdcode text, p_pincode text, p_address text, p_affidavitfilename text, p_affidavitfilepath text,
    p_isactive text, p_createdby int, p_updateby int, p_loggedinuser int, p_reviewstatus int, v_cursor inout refcursor)
language plpgsql as $$
declare
    c refcursor;
    v_msg text;
    v_id int;
begin
    c := udpinsertupdatebeneficiarymaster(p_beneficiaryid, p_customername, p_customerid,
        p_beneficiarytitle, p_beneficiaryname, p_gender, p_birthdate, p_mobilenumber, p_email, p_bankname, p_ifsccode,
        p_bankaccountnumber, p_aadharnumber, p_statelgdcode, p_districtlgdcode, p_blocklgdcode, p_panchayatlgdcode,
        p_pincode, p_address, p_affidavitfilename, p_affidavitfilepath, p_isactive, p_createdby, p_updateby,
        p_loggedinuser, p_reviewstatus, null::refcursor);
    fetch c into v_msg, v_id;
    close c;
    open v_cursor for select lms_vndr_words(v_msg) as "Message", v_id as "BeneficiaryId";
end $$;

-- A delete is a request that the review steps carry out, as for a beneficiary.
create or replace function deletevendorbeneficiarybyid(p_beneficiaryid int, p_loggedinuserid int, p_cursor inout refcursor)
language plpgsql as $$
declare
    c refcursor;
    v_msg text;
begin
    c := deletebeneficiarybyid(p_beneficiaryid, p_loggedinuserid, null::refcursor);
    fetch c into v_msg;
    close c;
    open p_cursor for select lms_vndr_words(v_msg) as "Message";
end $$;

create or replace function getcreatednupdatedvendorbeneficiarymaster(p_beneficiaryid int, p_cursor inout refcursor, p_cursor2 inout refcursor)
language plpgsql as $$
begin
    select g.p_cursor, g.p_cursor2 into p_cursor, p_cursor2
    from getcreatednupdatedbeneficiarymaster(p_beneficiaryid, null::refcursor, null::refcursor) g;
end $$;

-- ---------------------------------------------------------------------------------------------
-- MIVIVO vendors (api/VndrApi)
-- ---------------------------------------------------------------------------------------------
create table if not exists vendor (
    vendorid    serial primary key,
    customerid  bigint not null,
    id          varchar(100),
    cd          varchar(1),
    mivivoid    varchar(50),
    nmreglang   varchar(200),
    tp          varchar(10),
    birthdt     date,
    reltncd     varchar(1),
    reltnnm     varchar(100),
    sose        varchar(12),
    gstnb       varchar(25),
    pannb       varchar(10),
    srvctaxnb   varchar(20),
    tinnb       varchar(50),
    tannb       varchar(50),
    adrline1    varchar(100),
    adrline2    varchar(100),
    adrline3    varchar(100),
    citynm      varchar(50),
    ctrycd      varchar(3),
    prvccd      varchar(20),
    dstcd       varchar(10),
    pstcd       varchar(6),
    mobnb       varchar(10),
    phnenb      varchar(15),
    emailadr    varchar(100),
    fileid      int not null default 0,
    isexecuted  int not null default 0,
    status      varchar(100),
    batchid     varchar(50),
    pfmserrors  text,             -- MIVIVO's reasons for refusing the vendor, '|' between them
    isdelete    int not null default 0,
    userid      int,
    createddate timestamp not null default localtimestamp,
    updatedby   int,
    updateddate timestamp
);
create index if not exists vendor_customer_idx on vendor (customerid);

-- The vendor's bank accounts (FinInstnId): account number, its action, bank name, IFSC, its status.
create table if not exists vendoraccounts (
    vendoraccountsid serial primary key,
    vendorid         int not null,
    bban             varchar(35),
    acctactn         varchar(10),
    bicfi            varchar(100),
    brnchid          varchar(11),
    status           varchar(50),
    createddate      timestamp not null default localtimestamp,
    updateddate      timestamp
);
create index if not exists vendoraccounts_vendor_idx on vendoraccounts (vendorid);

-- What each change of a vendor asked for, as the page sent it.
create table if not exists vendoraudittrail (
    auditid     serial primary key,
    vendorid    int not null,
    data        xml not null,
    accounts    xml,
    userid      int,
    createddate timestamp not null default localtimestamp
);
create index if not exists vendoraudittrail_idx on vendoraudittrail (vendorid);

-- The accounts of p_xml (<rows><xmldata><FinInstnIdId/><VendorId/><BBAN/>...</xmldata></rows>):
-- an id above 0 updates that account, 0 adds one to p_vendorid (or to its VendorId when null).
create or replace function lms_vndr_saveaccounts(p_xml text, p_vendorid int) returns int language plpgsql as $$
declare
    r xml;
    n int := 0;
    v_id int;
    v_vendor int;
begin
    if p_xml is null then return 0; end if;
    for r in select unnest(xpath('/rows/xmldata', p_xml::xml)) loop
        v_id := coalesce(lms_benef_xml(r, 'FinInstnIdId')::int, 0);
        v_vendor := coalesce(p_vendorid, nullif(lms_benef_xml(r, 'VendorId')::int, 0));
        if v_id > 0 then
            update vendoraccounts set bban = lms_benef_xml(r, 'BBAN'), acctactn = lms_benef_xml(r, 'AcctActn'),
                   bicfi = lms_benef_xml(r, 'BICFI'), brnchid = upper(lms_benef_xml(r, 'BrnchId')),
                   status = lms_benef_xml(r, 'status'), updateddate = localtimestamp
             where vendoraccountsid = v_id;
        elsif v_vendor is not null and lms_benef_xml(r, 'BBAN') is not null then
            insert into vendoraccounts (vendorid, bban, acctactn, bicfi, brnchid, status)
            values (v_vendor, lms_benef_xml(r, 'BBAN'), lms_benef_xml(r, 'AcctActn'), lms_benef_xml(r, 'BICFI'),
                    upper(lms_benef_xml(r, 'BrnchId')), lms_benef_xml(r, 'status'));
        else
            continue;
        end if;
        n := n + 1;
    end loop;
    return n;
end $$;

-- A vendor row as the VndrApi lists read it, with its workflow steps for the user.
create or replace function lms_vndr_rows(p_userid int)
returns table ("VendorId" int, "Id" text, "Cd" text, "MIVIVOId" text, "NmRegLang" text, "Tp" text, "BirthDt" date,
    "ReltnCd" text, "ReltnNm" text, "SOSE" text, "GSTNb" text, "PANNb" text, "SrvcTaxNb" text, "TINNb" text,
    "TANNb" text, "AdrLine1" text, "AdrLine2" text, "AdrLine3" text, "CityNm" text, "CtryCd" text, "PrvcCd" text,
    "DstCd" text, "PstCd" text, "MobNb" text, "PhneNb" text, "EmailAdr" text, "Modeltype" text, "isExecuted" int,
    "userId" int, "actionuserids" text, "status" text, "batchId" text, "CustomerId" bigint, "CustomerName" text,
    "FileId" int, sortdate timestamp)
language plpgsql stable as $$
begin
    return query
    select v.vendorid, v.id::text, v.cd::text, v.mivivoid::text, v.nmreglang::text, v.tp::text, v.birthdt,
           v.reltncd::text, v.reltnnm::text, v.sose::text, v.gstnb::text, v.pannb::text, v.srvctaxnb::text, v.tinnb::text,
           v.tannb::text, v.adrline1::text, v.adrline2::text, v.adrline3::text, v.citynm::text, v.ctrycd::text,
           v.prvccd::text, v.dstcd::text, v.pstcd::text, v.mobnb::text, v.phnenb::text, v.emailadr::text,
           nullif(c.modeltype, '')::text, v.isexecuted, v.userid,
           lms_wf_path('Vendor', v.vendorid, v.customerid::int, p_userid),
           v.status::text, v.batchid::text, v.customerid, c.customername::text, v.fileid,
           coalesce(v.updateddate, v.createddate)
    from vendor v left join customermaster c on c.custpkid = v.customerid
    where v.isdelete = 0;
end $$;

-- Adds, lists and picks vendors (p_Action: add, update, delete, Execute, ApproveReject, anything
-- else lists). add inserts the vendor and its accounts (p_LastInsertedIdentity); update has had its
-- fields and accounts written by UPDATEVendor and takes the request code p_Cd; delete asks MIVIVO
-- for the removal (D): each starts the workflow again (the caller). Execute gives the selected rows
-- approved and not yet written to a file (not for model 9, which has no MIVIVO); ApproveReject the
-- selected rows still waiting. The list is the page of the rows that the filters keep, newest
-- first, with the count of them all. The second result holds the accounts of the rows given.
create or replace function addvendor(
    p_id text, p_cd text, p_mivivoid text, p_nmreglang text, p_tp text, p_birthdt text, p_reltncd text, p_reltnnm text,
    p_sose text, p_gstnb text, p_pannb text, p_srvctaxnb text, p_tinnb text, p_tannb text, p_adrline1 text,
    p_adrline2 text, p_adrline3 text, p_citynm text, p_ctrycd text, p_prvccd text, p_dstcd text, p_pstcd text,
    p_mobnb text, p_phnenb text, p_emailadr text, p_xmlfininstnid text, p_userid int, p_batchid int, p_action text,
    p_vendorid int, p_customerid bigint, p_pageno int, p_pagesize int, p_sortvalue text, p_filtercustomer text,
    p_filtermivivoid text, p_filternmreglang text, p_filtersose text, p_filtergstnb text, p_filterpannb text,
    p_filterstatus text, p_ids text, p_canusercreate int,
    out p_totalnoofrecords int, out p_lastinsertedidentity int, out p_vendors refcursor, out p_accounts refcursor)
language plpgsql as $$
begin
    if p_action = 'add' then
        insert into vendor (customerid, id, cd, mivivoid, nmreglang, tp, birthdt, reltncd, reltnnm, sose, gstnb, pannb,
            srvctaxnb, tinnb, tannb, adrline1, adrline2, adrline3, citynm, ctrycd, prvccd, dstcd, pstcd, mobnb, phnenb,
            emailadr, status, userid)
        values (p_customerid, p_id, coalesce(p_cd, 'A'), p_mivivoid, p_nmreglang, p_tp, lms_benef_date(p_birthdt), p_reltncd,
            p_reltnnm, p_sose, p_gstnb, upper(p_pannb), p_srvctaxnb, p_tinnb, p_tannb, p_adrline1, p_adrline2, p_adrline3,
            p_citynm, p_ctrycd, p_prvccd, p_dstcd, p_pstcd, p_mobnb, p_phnenb, p_emailadr, 'Inserted', p_userid)
        returning vendorid into p_lastinsertedidentity;
        perform lms_vndr_saveaccounts(p_xmlfininstnid, p_lastinsertedidentity);
    elsif p_action in ('update', 'delete') then
        update vendor set cd = case when p_action = 'delete' then 'D' else coalesce(p_cd, cd) end, isexecuted = 0,
               updatedby = p_userid, updateddate = localtimestamp
         where vendorid = p_vendorid and isdelete = 0;
        p_lastinsertedidentity := p_vendorid;
    end if;

    create temporary table if not exists lms_vndr_list on commit drop as select * from lms_vndr_rows(0) where false;
    delete from lms_vndr_list;
    if p_action = 'Execute' then
        insert into lms_vndr_list select * from lms_vndr_rows(p_userid) r
        where lms_benef_selected(p_ids, r."VendorId") and r.status = 'Approved' and r."isExecuted" = 0
          and coalesce(r."Modeltype", '2') <> '9';
    elsif p_action = 'ApproveReject' then
        insert into lms_vndr_list select * from lms_vndr_rows(p_userid) r
        where lms_benef_selected(p_ids, r."VendorId") and r.status not in ('Approved', 'Rejected', 'Pushed to mivivo queue')
          and (p_filtercustomer is null or r."CustomerName" ilike '%' || p_filtercustomer || '%')
          and (p_filterstatus is null or r.status = p_filterstatus);
    else
        insert into lms_vndr_list select * from lms_vndr_rows(p_userid) r
        where (p_action in ('add', 'update', 'delete') and r."VendorId" = p_lastinsertedidentity)
           or ((p_customerid is null or p_customerid = 0 or p_action in ('add', 'update', 'delete') or r."CustomerId" = p_customerid)
              and (p_filtercustomer is null or r."CustomerName" ilike '%' || p_filtercustomer || '%')
              and (p_filtermivivoid is null or r."MIVIVOId" ilike '%' || p_filtermivivoid || '%')
              and (p_filternmreglang is null or r."NmRegLang" ilike '%' || p_filternmreglang || '%')
              and (p_filtersose is null or r."SOSE" like '%' || p_filtersose || '%')
              and (p_filtergstnb is null or r."GSTNb" ilike '%' || p_filtergstnb || '%')
              and (p_filterpannb is null or r."PANNb" ilike '%' || p_filterpannb || '%')
              and (p_filterstatus is null or r.status = p_filterstatus));
    end if;
    select count(*) into p_totalnoofrecords from lms_vndr_list;
    if p_action in ('Execute', 'ApproveReject') then
        open p_vendors for select * from lms_vndr_list order by "VendorId";
    else
        -- the page; a row just added or changed comes first, so that the caller finds it
        delete from lms_vndr_list l where l."VendorId" not in (
            select k."VendorId" from lms_vndr_list k
            order by case when p_action in ('add', 'update', 'delete') and k."VendorId" = p_lastinsertedidentity then 0 else 1 end,
                     case when lower(coalesce(p_sortvalue, '')) like '%asc%' then k.sortdate end asc,
                     k.sortdate desc, k."VendorId" desc
            offset (greatest(coalesce(p_pageno, 1), 1) - 1) * coalesce(nullif(p_pagesize, 0), 5)
            limit coalesce(nullif(p_pagesize, 0), 5));
        open p_vendors for
            select * from lms_vndr_list k
            order by case when p_action in ('add', 'update', 'delete') and k."VendorId" = p_lastinsertedidentity then 0 else 1 end,
                     case when lower(coalesce(p_sortvalue, '')) like '%asc%' then k.sortdate end asc,
                     k.sortdate desc, k."VendorId" desc;
    end if;
    open p_accounts for
        select a.vendorid as "VendorId", a.vendoraccountsid as "VendorAccountsId", a.bban as "BBAN", a.acctactn as "AcctActn",
               a.bicfi as "BICFI", a.brnchid as "BrnchId", a.status as "status"
        from vendoraccounts a where a.vendorid in (select l."VendorId" from lms_vndr_list l)
        order by a.vendorid, a.vendoraccountsid;
end $$;

-- Writes the rows that the caller hands back (its changes and the status, file and batch that the
-- workflow and Execute gave them), and their accounts.
-- p_xmlData: <rows><xmldata><VendorId/>...<Status/>...</xmldata></rows>; p_xmlFinInstnId: the accounts.
create or replace function updatevendor(p_xmldata text, p_xmlfininstnid text) returns int language plpgsql as $$
declare
    r xml;
    n int := 0;
    v_status text;
begin
    for r in select unnest(xpath('/rows/xmldata', p_xmldata::xml)) loop
        v_status := lms_benef_xml(r, 'Status');
        update vendor set
            id = lms_benef_xml(r, 'Id'), cd = coalesce(lms_benef_xml(r, 'Cd'), cd), mivivoid = lms_benef_xml(r, 'MIVIVOId'),
            nmreglang = lms_benef_xml(r, 'NmRegLang'), tp = lms_benef_xml(r, 'Tp'), birthdt = lms_benef_date(lms_benef_xml(r, 'BirthDt')),
            reltncd = lms_benef_xml(r, 'ReltnCd'), reltnnm = lms_benef_xml(r, 'ReltnNm'), sose = lms_benef_xml(r, 'SOSE'),
            gstnb = lms_benef_xml(r, 'GSTNb'), pannb = upper(lms_benef_xml(r, 'PANNb')), srvctaxnb = lms_benef_xml(r, 'SrvcTaxNb'),
            tinnb = lms_benef_xml(r, 'TINNb'), tannb = lms_benef_xml(r, 'TANNb'), adrline1 = lms_benef_xml(r, 'AdrLine1'),
            adrline2 = lms_benef_xml(r, 'AdrLine2'), adrline3 = lms_benef_xml(r, 'AdrLine3'), citynm = lms_benef_xml(r, 'CityNm'),
            ctrycd = lms_benef_xml(r, 'CtryCd'), prvccd = lms_benef_xml(r, 'PrvcCd'), dstcd = lms_benef_xml(r, 'DstCd'),
            pstcd = lms_benef_xml(r, 'PstCd'), mobnb = lms_benef_xml(r, 'MobNb'), phnenb = lms_benef_xml(r, 'PhneNb'),
            emailadr = lms_benef_xml(r, 'EmailAdr'),
            fileid = coalesce(lms_benef_xml(r, 'fileId')::int, fileid),
            status = coalesce(v_status, status),
            isexecuted = case when v_status = 'Pushed to mivivo queue' then 1 else coalesce(lms_benef_xml(r, 'isExecuted')::int, isexecuted) end,
            batchid = lms_benef_xml(r, 'batchId'),
            updatedby = lms_benef_xml(r, 'userId')::int, updateddate = localtimestamp
        where vendorid = lms_benef_xml(r, 'VendorId')::int and isdelete = 0;
        n := n + 1;
    end loop;
    perform lms_vndr_saveaccounts(p_xmlfininstnid, null);
    return n;
end $$;

create or replace function addvendortoaudittrail(p_xmldata text, p_xmlfininstnid text) returns int language plpgsql as $$
declare
    r xml;
    n int := 0;
    v_id int;
begin
    for r in select unnest(xpath('/rows/xmldata', p_xmldata::xml)) loop
        v_id := lms_benef_xml(r, 'VendorId')::int;
        insert into vendoraudittrail (vendorid, data, accounts, userid)
        values (v_id, r,
                (select xmlagg(a) from unnest(xpath('/rows/xmldata', p_xmlfininstnid::xml)) a
                 where coalesce(lms_benef_xml(a, 'VendorId')::int, 0) in (0, v_id)),
                lms_benef_xml(r, 'userId')::int);
        n := n + 1;
    end loop;
    return n;
end $$;

-- The rows that UploadVndrFromService checked (<UploadVndr><Rows>...</Rows>) with their accounts
-- (<UploadVndrBank><Rows>...</Rows>, matched by vendor name): each is added and starts its workflow
-- like one added on the page. Message: the number added.
create or replace function udpuploadvndr(v_uploadvndrxml text, v_uploadvndrbankxml text, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    r xml;
    b xml;
    n int := 0;
    v_id int;
    v_customer int;
begin
    for r in select unnest(xpath('/UploadVndr/Rows', v_uploadvndrxml::xml)) loop
        v_customer := lms_benef_xml(r, 'CustomerId')::int;
        insert into vendor (customerid, cd, mivivoid, nmreglang, tp, birthdt, reltncd, reltnnm, sose, gstnb, pannb,
            srvctaxnb, tinnb, tannb, adrline1, adrline2, adrline3, citynm, ctrycd, prvccd, dstcd, pstcd, mobnb, phnenb,
            emailadr, status, userid)
        values (v_customer, case when lms_benef_xml(r, 'MIVIVOId') is null then 'A' else 'U' end, lms_benef_xml(r, 'MIVIVOId'),
            lms_benef_xml(r, 'NmRegLang'), lms_benef_xml(r, 'Tp'), lms_benef_date(lms_benef_xml(r, 'BirthDt')),
            lms_benef_xml(r, 'ReltnCd'), lms_benef_xml(r, 'ReltnNm'), lms_benef_xml(r, 'SOSE'), lms_benef_xml(r, 'GSTNb'),
            upper(lms_benef_xml(r, 'PANNb')), lms_benef_xml(r, 'SrvcTaxNb'), lms_benef_xml(r, 'TINNb'), lms_benef_xml(r, 'TANNb'),
            lms_benef_xml(r, 'AdrLine1'), lms_benef_xml(r, 'AdrLine2'), lms_benef_xml(r, 'AdrLine3'), lms_benef_xml(r, 'CityNm'),
            lms_benef_xml(r, 'CtryCd'), lms_benef_xml(r, 'PrvcCd'), lms_benef_xml(r, 'DstCd'), lms_benef_xml(r, 'PstCd'),
            lms_benef_xml(r, 'MobNb'), lms_benef_xml(r, 'PhneNb'), lms_benef_xml(r, 'EmailAdr'), 'Inserted', v_userid)
        returning vendorid into v_id;
        for b in select unnest(xpath('/UploadVndrBank/Rows', v_uploadvndrbankxml::xml)) loop
            if lms_benef_xml(b, 'NmRegLang') = lms_benef_xml(r, 'NmRegLang') then
                insert into vendoraccounts (vendorid, bban, bicfi, brnchid)
                values (v_id, lms_benef_xml(b, 'BBAN'), lms_benef_xml(b, 'BICFI'), upper(lms_benef_xml(b, 'BrnchId')));
            end if;
        end loop;
        update vendor set status = lms_wf_act('Vendor', v_id, v_customer, v_userid, 'I') where vendorid = v_id;
        n := n + 1;
    end loop;
    open v_cursor for select n::text as "Message";
end $$;

-- MIVIVO's reasons for refusing the vendor, numbered.
create or replace function downloadvendorpfmserrors(v_vendorid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select e.rn as "RN", trim(e.item) as "ITEM"
        from vendor v, unnest(string_to_array(v.pfmserrors, '|')) with ordinality as e(item, rn)
        where v.vendorid = v_vendorid and trim(e.item) <> ''
        order by e.rn;
end $$;
