-- Users: the jobs of api/UserMasterApi (UserMasterOrclBAL, UserMasterBAL, ManageAccess,
-- UserCustomerOrclBAL, the user-delete e-mails of EmailServiceOralBAL).
--
-- The user tables are those of db/20_users.sql, extended here. As there, values that the code
-- encrypts with clsEncr.Encrypt are kept as ciphertext and compared as ciphertext. Values that the
-- code hands over in plain text (the bulk upload, the upload's and the edit form's e-mail and mobile
-- checks) are encrypted with lms_encrypt (clsEncr.Encrypt in the database, below; other areas use it too).
-- The user-delete e-mails go to the alert queue emailalerts (db/88_misc.sql).
--
-- Review status (the maker-checker workflow, as in the other masters):
--   1 new, awaiting approval      2 new approved       3 new rejected
--   4 edit awaiting approval      5 edit approved      6 edit rejected
--   7 delete awaiting approval    8 delete approved (the user is deleted)   9 delete rejected
-- Only 2, 5 and 6 may sign in (POST /token).
-- User types: 1 bank user, 2 government official (corporate user), 3 branch user.

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------
alter table usermaster add column if not exists transactionlimit       numeric(18,2) not null default 0;
alter table usermaster add column if not exists userlimit              int;
alter table usermaster add column if not exists bankcorpuser           int not null default 0; -- the customer (user type 2)
alter table usermaster add column if not exists branchuser             int not null default 0; -- the branch (user type 3)
alter table usermaster add column if not exists finacleuserid          varchar(100);
alter table usermaster add column if not exists associatedaccountnumber varchar(100);
alter table usermaster add column if not exists ismobileapp            int not null default 0;
alter table usermaster add column if not exists uddstatus              int not null default 0;
alter table usermaster add column if not exists ulbchildid             int;
alter table usermaster add column if not exists childuser              int not null default 0;
alter table usermaster add column if not exists empdesignation         varchar(100);
alter table usermaster add column if not exists empgrade               varchar(100);
alter table usermaster add column if not exists ulbids                 varchar(1000);
alter table usermaster add column if not exists ifsccode               varchar(20);
alter table usermaster add column if not exists usercreationfilename   varchar(500);
alter table usermaster add column if not exists usercreationfilepath   varchar(1000);
alter table usermaster add column if not exists requestedby            int;    -- maker of the pending request

-- The roles a user had before the last edit (GetOldRoleByuserId); put back when the edit is rejected.
create table if not exists userrolemappingold (
    userid int not null references usermaster (userid),
    roleid int not null references rolemaster (roleid),
    primary key (userid, roleid)
);

-- Old and new value of each changed field (OLDVALUE / NEWVALUE are encrypted by the code after the
-- save). action: 1 edit, 2 delete, 3 add, 4 upload.
create table if not exists useraudithistory (
    userauditid serial primary key,
    userid      int not null,
    fieldname   varchar(100) not null,
    oldvalue    text,
    newvalue    text,
    action      int not null,
    createdby   int,
    createddate timestamp not null default localtimestamp
);
create index if not exists useraudithistory_userid_idx on useraudithistory (userid);

-- Customers a user works for (AddUpadateUserCustomer).
create table if not exists usercustomermapping (
    userid      int not null references usermaster (userid),
    customerid  int not null,
    createdby   int,
    createddate timestamp not null default localtimestamp,
    primary key (userid, customerid)
);

-- Associated accounts of a user, saved with the user (SaveUserMasterDetails, v_xml).
create table if not exists useraccountmapping (
    useraccountmappingid serial primary key,
    userid      int not null references usermaster (userid),
    customerid  int not null default 0,
    accountid   int not null default 0,
    status      varchar(20),
    createddate timestamp not null default localtimestamp
);
create index if not exists useraccountmapping_userid_idx on useraccountmapping (userid);

-- The role a user has for an account (AddUserRoleAccessForAccount).
create table if not exists useraccountroleaccess (
    userid      int not null references usermaster (userid),
    accountid   int not null,
    roleid      int not null references rolemaster (roleid),
    createddate timestamp not null default localtimestamp,
    primary key (userid, accountid)
);

-- E-mails queued for sending (EmailServiceOralBAL.InsertEmailAlerts): the table emailalerts and
-- udpinsertalerts are the alert queue's, in db/88_misc.sql.

-- Lookups of the user form.
create table if not exists empdesignation (
    id    serial primary key,
    name  varchar(100) not null unique,
    value varchar(100) not null
);
create table if not exists empgrade (
    id    serial primary key,
    name  varchar(100) not null unique,
    value varchar(100) not null
);

insert into empdesignation (name, value) values
    ('Clerk', 'CLERK'), ('Accountant', 'ACCOUNTANT'), ('Section Officer', 'SECTION_OFFICER'),
    ('Assistant Manager', 'ASSISTANT_MANAGER'), ('Manager', 'MANAGER'), ('Chief Officer', 'CHIEF_OFFICER')
on conflict do nothing;
insert into empgrade (name, value) values
    ('Grade A', 'A'), ('Grade B', 'B'), ('Grade C', 'C'), ('Grade D', 'D')
on conflict do nothing;

-- clsEncr.Encrypt in the database, for the values that the code hands over in plain text but
-- stores encrypted everywhere else (the bulk upload, the e-mail and mobile checks of the upload and
-- of the edit form): AES-256-CBC, PKCS7, over UTF-16LE text, key and IV the first 48 bytes of
-- PBKDF2-HMAC-SHA1 (1000 rounds) of the settings EncryptionKey and EncryptionSalt of Web.config.
create extension if not exists pgcrypto;

create or replace function lms_pbkdf2_sha1(p_pass bytea, p_salt bytea, p_iter int, p_len int) returns bytea
language plpgsql immutable as $$
declare
    v_out bytea := ''::bytea;
    v_block int := 1;
    u bytea;
    t bit(160);
begin
    while length(v_out) < p_len loop
        u := hmac(p_salt || int4send(v_block), p_pass, 'sha1');
        t := ('x' || encode(u, 'hex'))::bit(160);
        for i in 2..p_iter loop
            u := hmac(u, p_pass, 'sha1');
            t := t # ('x' || encode(u, 'hex'))::bit(160);
        end loop;
        v_out := v_out || decode((select string_agg(lpad(to_hex(substring(t from w * 32 + 1 for 32)::bit(32)::int), 8, '0'), '' order by w)
                                  from generate_series(0, 4) w), 'hex');
        v_block := v_block + 1;
    end loop;
    return substring(v_out from 1 for p_len);
end $$;

create table if not exists lms_storedvaluekey (
    id      int primary key check (id = 1),
    keyiv   bytea not null
);
insert into lms_storedvaluekey (id, keyiv)
values (1, lms_pbkdf2_sha1(convert_to('ENCRYPTION_KEY_PLACEHOLDER', 'UTF8'), convert_to('SALT_PLACEHOLDER', 'UTF8'), 1000, 48))
on conflict (id) do update set keyiv = excluded.keyiv;

create or replace function lms_utf16le(p text) returns bytea
language sql immutable as $$
    select coalesce(decode(string_agg(lpad(to_hex(ascii(c) & 255), 2, '0') || lpad(to_hex((ascii(c) >> 8) & 255), 2, '0'), '' order by n), 'hex'), ''::bytea)
    from regexp_split_to_table(p, '') with ordinality x(c, n)
$$;

create or replace function lms_encrypt(p text) returns text
language sql stable as $$
    select case when p is null or p = '' then p
                else replace(encode(encrypt_iv(lms_utf16le(p), substring(keyiv from 1 for 32), substring(keyiv from 33 for 16),
                                               'aes-cbc/pad:pkcs'), 'base64'), E'\n', '') end
    from lms_storedvaluekey where id = 1
$$;

-- ---------------------------------------------------------------------------------------------
-- Internal helpers (not called by the code)
-- ---------------------------------------------------------------------------------------------
create or replace function lms_usertypename(p_usertype int) returns text
language sql immutable as $$
    select case p_usertype when 1 then 'Bank User' when 2 then 'Government Official'
                           when 3 then 'Branch User' else '' end
$$;

-- 1 pending, 2 approved, 3 rejected.
create or replace function lms_reviewgroup(p_reviewstatus int) returns int
language sql immutable as $$
    select case when p_reviewstatus in (1, 4, 7) then 1 when p_reviewstatus in (2, 5, 8) then 2 else 3 end
$$;

-- 1 add, 2 edit, 3 delete.
create or replace function lms_requesttype(p_reviewstatus int) returns int
language sql immutable as $$
    select case when p_reviewstatus in (1, 2, 3) then 1 when p_reviewstatus in (4, 5, 6) then 2 else 3 end
$$;

create or replace function lms_userroles(p_userid int) returns text
language sql stable as $$
    select coalesce(string_agg(r.rolename, ',' order by r.roleid), '')
    from userrolemapping m join rolemaster r on r.roleid = m.roleid where m.userid = p_userid
$$;

create or replace function lms_useraudit(p_userid int, p_field text, p_old text, p_new text, p_action int, p_by int)
returns void
language sql as $$
    insert into useraudithistory (userid, fieldname, oldvalue, newvalue, action, createdby)
    select p_userid, p_field, p_old, p_new, p_action, p_by where p_old is distinct from p_new
$$;

-- Approves (p_action 2) or rejects (3) the pending request of a user. Returns the message.
create or replace function lms_authorizeuser(p_userid int, p_action int, p_checker int) returns text
language plpgsql as $$
declare
    v_current int;
    v_new int;
begin
    select reviewstatus into v_current from usermaster where userid = p_userid and isdelete = 0;
    if v_current is null then
        return 'User does not exist';
    end if;
    v_new := case when p_action = 2 then case v_current when 1 then 2 when 4 then 5 when 7 then 8 end
                  when p_action = 3 then case v_current when 1 then 3 when 4 then 6 when 7 then 9 end end;
    if v_new is null then
        return 'No request of this user awaits authorization';
    end if;
    update usermaster
       set reviewstatus = v_new, updatedby = p_checker, updateddate = localtimestamp,
           isdelete = case when v_new = 8 then 1 else isdelete end,
           isactive = case when v_new = 8 then 0 else isactive end
     where userid = p_userid;
    if v_new = 6 and exists (select 1 from userrolemappingold where userid = p_userid) then
        delete from userrolemapping where userid = p_userid;
        insert into userrolemapping (userid, roleid) select userid, roleid from userrolemappingold where userid = p_userid;
    end if;
    if v_new = 8 then
        perform lms_useraudit(p_userid, 'IsDelete', '0', '1', 2, p_checker);
    end if;
    return case v_new when 2 then 'User details Approved Successfully'
                      when 5 then 'User details Approved Successfully'
                      when 3 then 'User details Rejected Successfully'
                      when 6 then 'User details Rejected Successfully'
                      when 8 then 'User Delete Request Approved Successfully'
                      else 'User Delete Request Rejected Successfully' end;
end $$;

-- Replaces the user's roles with the RoleIds of <rows><UserRole><RoleId>n</RoleId></UserRole></rows>.
create or replace function lms_setuserroles(p_userid int, p_rolexml text) returns void
language plpgsql as $$
begin
    if p_rolexml is null or p_rolexml !~ '<rows' then
        return;
    end if;
    delete from userrolemapping where userid = p_userid;
    insert into userrolemapping (userid, roleid)
    select distinct p_userid, r.roleid
    from unnest(xpath('/rows/UserRole/RoleId/text()', p_rolexml::xml)::text[]) x(v)
    join rolemaster r on r.roleid = lms_int(x.v)
    on conflict do nothing;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Save, view, list (UserMasterOrclBAL)
-- ---------------------------------------------------------------------------------------------
-- SaveUserMasterDetails. p_userid 0 adds a user (awaiting approval unless p_reviewstatus is 2);
-- an existing user with p_reviewstatus 2/5 or 3/6 or 8/9 has the pending request approved or
-- rejected; else the user is edited (an approved user's edit awaits approval, 7 asks to delete).
-- v_xml: the associated accounts <rows><AssociatedAcNoCustomer><CustomerId/><AccountId/><Status/>...
create or replace function udpinsertupdateusermaster(
    p_userid int, p_roleid text, p_employeeid int, p_username text, p_firstname text, p_middlename text,
    p_lastname text, p_password text, p_gender text, p_birthdate text, p_email text, p_email2 text,
    p_aduserid text, p_mobilenumber text, p_altmobilenumber text, p_transactionlimit numeric,
    p_address text, p_altaddress text, p_countryid int, p_stateid int, p_cityid int, p_pincode text,
    p_isactive text, p_limit int, p_usertype int, p_bankcorpuser int, p_branchuser int, p_createdby int,
    p_updateby int, p_loggedinuser int, p_reviewstatus int, p_finacleuserid text, p_associatedacno text,
    p_netbankingloginid text, p_ismobileapp text, p_userstatus text, p_uddstatus int, p_ulbid int,
    p_usercreationfilename text, p_usercreationfilepath text, p_userlocked text, p_isdormant text,
    p_childuser int, p_ulbchildid int, p_empdesignation text, p_empgrade text, p_ulbids text,
    p_ifsccode text, v_cursor inout refcursor, v_xml text)
language plpgsql as $$
declare
    v_id int := coalesce(p_userid, 0);
    v_status int := coalesce(p_reviewstatus, 0);
    v_by int := coalesce(p_loggedinuser, p_updateby, p_createdby);
    v_active int := case when lower(coalesce(p_isactive, '1')) in ('0', 'false', 'inactive') then 0 else 1 end;
    v_msg text;
    v_saved boolean := false;
    u usermaster%rowtype;
begin
    if v_id = 0 then
        if p_email is null then
            v_msg := 'Email Id is required';
        elsif exists (select 1 from usermaster where email = p_email and isdelete = 0) then
            v_msg := 'Email Id already exists';
        elsif p_mobilenumber is not null
              and exists (select 1 from usermaster where mobilenumber = p_mobilenumber and isdelete = 0) then
            v_msg := 'Mobile Number already exists';
        else
            insert into usermaster (username, firstname, middlename, lastname, email, email2, aduserid,
                                    netbankingloginid, password, gender, birthdate, mobilenumber, altmobilenumber,
                                    address, altaddress, countryid, stateid, cityid, pincode, employeeid, usertype,
                                    ulbid, isactive, userstatus, reviewstatus, passcreationdate, hasresetpassword,
                                    transactionlimit, userlimit, bankcorpuser, branchuser, finacleuserid,
                                    associatedaccountnumber, ismobileapp, uddstatus, ulbchildid, childuser,
                                    empdesignation, empgrade, ulbids, ifsccode, usercreationfilename,
                                    usercreationfilepath, requestedby, createdby, createddate)
            values (p_username, p_firstname, p_middlename, p_lastname, p_email, p_email2, p_aduserid,
                    p_netbankingloginid, p_password, p_gender, p_birthdate, p_mobilenumber, p_altmobilenumber,
                    p_address, p_altaddress, p_countryid, p_stateid, p_cityid, lms_int(p_pincode),
                    coalesce(p_employeeid, 0), coalesce(p_usertype, 2), nullif(p_ulbid, 0), v_active,
                    coalesce(lms_int(p_userstatus), 1), case when v_status = 2 then 2 else 1 end,
                    localtimestamp, 0, coalesce(p_transactionlimit, 0), p_limit, coalesce(p_bankcorpuser, 0),
                    coalesce(p_branchuser, 0), p_finacleuserid, p_associatedacno, coalesce(lms_int(p_ismobileapp), 0),
                    coalesce(p_uddstatus, 0), nullif(p_ulbchildid, 0), coalesce(p_childuser, 0), p_empdesignation,
                    p_empgrade, p_ulbids, p_ifsccode, p_usercreationfilename, p_usercreationfilepath,
                    coalesce(p_createdby, v_by), coalesce(p_createdby, v_by), localtimestamp)
            returning userid into v_id;
            if p_password is not null then
                insert into userpasswordhistory (userid, password) values (v_id, p_password);
            end if;
            perform lms_setuserroles(v_id, p_roleid);
            perform lms_useraudit(v_id, 'Email', null, p_email, 3, coalesce(p_createdby, v_by));
            perform lms_useraudit(v_id, 'Role', null, lms_userroles(v_id), 3, coalesce(p_createdby, v_by));
            v_saved := true;
            v_msg := case when v_status = 2 then 'User details Approved Successfully' else 'User details Saved Successfully' end;
        end if;
    else
        select * into u from usermaster where userid = v_id and isdelete = 0;
        if u.userid is null then
            v_msg := 'User does not exist';
        elsif v_status in (2, 3, 5, 6, 8, 9) then
            v_msg := lms_authorizeuser(v_id, case when v_status in (2, 5, 8) then 2 else 3 end, v_by);
        elsif p_email is not null and exists (select 1 from usermaster where email = p_email and isdelete = 0 and userid <> v_id) then
            v_msg := 'Email Id already exists';
        elsif p_mobilenumber is not null
              and exists (select 1 from usermaster where mobilenumber = p_mobilenumber and isdelete = 0 and userid <> v_id) then
            v_msg := 'Mobile Number already exists';
        else
            if p_password is not null and p_password is distinct from u.password then
                v_msg := lms_setpassword(v_id, p_password);
            end if;
            if v_msg is null then
                update usermaster
                   set username = coalesce(p_username, username), firstname = p_firstname, middlename = p_middlename,
                       lastname = p_lastname, email = coalesce(p_email, email), email2 = p_email2, aduserid = p_aduserid,
                       netbankingloginid = p_netbankingloginid, gender = p_gender, birthdate = p_birthdate,
                       mobilenumber = p_mobilenumber, altmobilenumber = p_altmobilenumber,
                       address = p_address, altaddress = p_altaddress, countryid = p_countryid, stateid = p_stateid,
                       cityid = p_cityid, pincode = lms_int(p_pincode), usertype = coalesce(p_usertype, usertype),
                       ulbid = nullif(p_ulbid, 0), isactive = v_active,
                       userstatus = coalesce(lms_int(p_userstatus), userstatus),
                       reviewstatus = case when v_status = 7 then 7 when u.reviewstatus in (1, 3) then 1 else 4 end,
                       transactionlimit = coalesce(p_transactionlimit, 0), userlimit = p_limit,
                       bankcorpuser = coalesce(p_bankcorpuser, 0), branchuser = coalesce(p_branchuser, 0),
                       finacleuserid = p_finacleuserid, associatedaccountnumber = p_associatedacno,
                       ismobileapp = coalesce(lms_int(p_ismobileapp), 0), uddstatus = coalesce(p_uddstatus, 0),
                       ulbchildid = nullif(p_ulbchildid, 0), childuser = coalesce(p_childuser, 0),
                       empdesignation = p_empdesignation, empgrade = p_empgrade, ulbids = p_ulbids,
                       ifsccode = p_ifsccode, usercreationfilename = p_usercreationfilename,
                       usercreationfilepath = p_usercreationfilepath,
                       userlocked = case when lms_int(p_userlocked) = 0 then 0 else userlocked end,
                       invalidattempts = case when lms_int(p_userlocked) = 0 then 0 else invalidattempts end,
                       isdormant = case when lms_int(p_isdormant) = 0 then 0 else isdormant end,
                       requestedby = v_by, updatedby = coalesce(p_updateby, v_by), updateddate = localtimestamp
                 where userid = v_id;
                if p_roleid ~ '<RoleId>' then
                    if u.reviewstatus <> 4 then  -- a new edit request: keep the roles it started from
                        delete from userrolemappingold where userid = v_id;
                        insert into userrolemappingold (userid, roleid) select userid, roleid from userrolemapping where userid = v_id;
                    end if;
                    perform lms_setuserroles(v_id, p_roleid);
                end if;
                perform lms_useraudit(v_id, 'FirstName', u.firstname, p_firstname, 1, v_by);
                perform lms_useraudit(v_id, 'MiddleName', u.middlename, p_middlename, 1, v_by);
                perform lms_useraudit(v_id, 'LastName', u.lastname, p_lastname, 1, v_by);
                perform lms_useraudit(v_id, 'Email', u.email, coalesce(p_email, u.email), 1, v_by);
                perform lms_useraudit(v_id, 'MobileNumber', u.mobilenumber, p_mobilenumber, 1, v_by);
                perform lms_useraudit(v_id, 'UserType', u.usertype::text, coalesce(p_usertype, u.usertype)::text, 1, v_by);
                perform lms_useraudit(v_id, 'TransactionLimit', u.transactionlimit::text, coalesce(p_transactionlimit, 0)::numeric(18,2)::text, 1, v_by);
                perform lms_useraudit(v_id, 'IsActive', u.isactive::text, v_active::text, 1, v_by);
                perform lms_useraudit(v_id, 'Role',
                    (select coalesce(string_agg(r.rolename, ',' order by r.roleid), '') from userrolemappingold o
                     join rolemaster r on r.roleid = o.roleid where o.userid = v_id), lms_userroles(v_id), 1, v_by);
                if v_status = 7 then
                    perform lms_useraudit(v_id, 'ReviewStatus', u.reviewstatus::text, '7', 2, v_by);
                end if;
                v_saved := true;
                v_msg := case when v_status = 7 then 'User Delete Request Sent Successfully' else 'User details Updated Successfully' end;
            end if;
        end if;
    end if;
    if v_saved and v_xml ~ '<AssociatedAcNoCustomer>' then
        delete from useraccountmapping where userid = v_id;
        insert into useraccountmapping (userid, customerid, accountid, status)
        select v_id, coalesce(lms_int((xpath('/*/CustomerId/text()', x))[1]::text), 0),
               coalesce(lms_int((xpath('/*/AccountId/text()', x))[1]::text), 0), (xpath('/*/Status/text()', x))[1]::text
        from unnest(xpath('/rows/AssociatedAcNoCustomer', v_xml::xml)) x
        where coalesce(lms_int((xpath('/*/AccountId/text()', x))[1]::text), 0) <> 0;
    end if;
    open v_cursor for select v_msg as "Message", v_id as "UserId";
end $$;

-- The columns that GetUserData, GetEditedUserData and GetUesrListForExport read, one row a user.
-- Password is given only by GetUserPassword; the lists leave it empty (an edit without a new
-- password keeps the stored one). CreatedName / UpdatedName: the (encrypted) first name of the
-- maker / last editor, which the code decrypts as one value.
drop function if exists lms_userrows(int);
create function lms_userrows(p_dormantdays int) returns table (
    "UserId" int, "RoleName" text, "RoleNames" text, "FirstName" text, "MiddleName" text, "LastName" text,
    "vName" text, "Gender" varchar, "Email" text, "Email2" text, "aduserid" text, "MobileNumber" text,
    "AltMobileNumber" text, "CountryId" int, "StateId" int, "CityId" int, "StateName" text, "CityName" text,
    "IsActive" int, "Address" text, "AlternateAddress" text, "limit" int, "BirthDate" text, "Pincode" int,
    "UserType" int, "BankCorpUser" int, "BranchUser" int, "Password" text, "TransactionLimit" numeric,
    "sortdate" timestamp, "CreatedName" text, "UpdatedName" text, "updateddate" timestamp,
    "UserTypedesc" text, "UserTypeName" text, "ReviewStatus" int, "CustomerName" text, "BranchName" text,
    "UserFilterStatus" int, "RequestType" int, "createdby" int, "updatedby" int, "FinacleUserID" varchar,
    "associatedaccountnumber" varchar, "USERLOCKED" int, "ChildUser" int, "NetBankingLoginId" varchar,
    "IsMobileApp" int, "UserStatus" int, "UddStatus" int, "ULBID" int, "ULBCHILDID" int,
    "EMPDESIGNATION" varchar, "EMPGRADE" varchar, "ULBIDS" varchar, "UserCreationFileName" varchar,
    "UserCreationFilePath" varchar, "ULBNAME" text, "ULBCHILDNAME" text, "ISDORMANT" int, "IFSCODE" varchar,
    "isdelete" int)
language plpgsql stable as $$
begin
    return query
    select u.userid, lms_userroles(u.userid), lms_userroles(u.userid), u.firstname, u.middlename, u.lastname,
           coalesce(u.firstname, '') || ' ' || coalesce(u.lastname, ''), u.gender, u.email, u.email2, u.aduserid, u.mobilenumber,
           u.altmobilenumber, coalesce(u.countryid, 0), coalesce(u.stateid, 0), coalesce(u.cityid, 0),
           s.statename::text, c.cityname::text, u.isactive, u.address, u.altaddress, u.userlimit, u.birthdate, u.pincode,
           u.usertype, u.bankcorpuser, u.branchuser, null::text, u.transactionlimit,
           u.createddate, cu.firstname, uu.firstname, u.updateddate,
           lms_usertypename(u.usertype), lms_usertypename(u.usertype), u.reviewstatus, cm.customername::text, bm.branchname::text,
           lms_reviewgroup(u.reviewstatus), lms_requesttype(u.reviewstatus), u.createdby, u.updatedby,
           u.finacleuserid, u.associatedaccountnumber, u.userlocked, u.childuser, u.netbankingloginid,
           u.ismobileapp, u.userstatus, u.uddstatus, u.ulbid, u.ulbchildid, u.empdesignation, u.empgrade,
           u.ulbids, u.usercreationfilename, u.usercreationfilepath, um.ulbname::text, uc.name::text,
           case when u.isdormant = 1 or (p_dormantdays > 0 and u.lastlogindate < localtimestamp - make_interval(days => p_dormantdays))
                then 1 else 0 end,
           u.ifsccode, u.isdelete
    from usermaster u
    left join statemaster s on s.stateid = u.stateid
    left join citymaster c on c.cityid = u.cityid
    left join usermaster cu on cu.userid = u.createdby
    left join usermaster uu on uu.userid = u.updatedby
    left join customermaster cm on cm.custpkid = u.bankcorpuser
    left join branchmaster bm on bm.branchid = u.branchuser
    left join ulbmaster um on um.id = u.ulbid
    left join ulbchild uc on uc.id = u.ulbchildid;
end $$;

-- GetUserData: one page of users and their count (two result sets). v_userid > 0 gives that user.
-- Filters: v_username (an encrypted first, middle or last name), v_email, v_phone (encrypted),
-- v_usrtype, v_createdby (the encrypted first or last name of the maker), v_createddate (the day),
-- v_requesttype (1 add, 2 edit, 3 delete), v_status (1 pending, 2 approved, 3 rejected; 'Active',
-- 'Inactive', 'Locked', 'Dormant'). Deleted users are not listed. v_sortorder 'asc' lists oldest first.
create or replace function getusermaster(v_vflag text, v_userid int, v_pageno int, v_pagesize int,
                                         v_loginuserid int, v_username text, v_email text, v_phone text,
                                         v_usrtype int, v_createdby text, v_createddate timestamp,
                                         v_requesttype int, v_status text, v_dormnant text, v_sortorder text)
returns setof refcursor
language plpgsql as $$
declare
    c1 refcursor;
    c2 refcursor;
    v_ids int[];
    v_days int := coalesce(lms_int(v_dormnant), 0);
    v_size int := case when coalesce(v_pagesize, 0) > 0 then v_pagesize else 1000000 end;
    v_offset int := greatest(coalesce(v_pageno, 1) - 1, 0) * case when coalesce(v_pagesize, 0) > 0 then v_pagesize else 0 end;
begin
    v_ids := array(
    select r."UserId" from lms_userrows(v_days) r
    join usermaster u on u.userid = r."UserId"
    where r."isdelete" = 0
      and (coalesce(v_userid, 0) = 0 or r."UserId" = v_userid)
      and (v_username is null or v_username in (u.firstname, u.middlename, u.lastname))
      and (v_email is null or u.email = v_email)
      and (v_phone is null or u.mobilenumber = v_phone)
      and (v_usrtype is null or u.usertype = v_usrtype)
      and (v_createdby is null or exists (select 1 from usermaster m where m.userid = u.createdby
                                          and v_createdby in (m.firstname, m.lastname)))
      and (v_createddate is null or u.createddate::date = v_createddate::date)
      and (v_requesttype is null or r."RequestType" = v_requesttype)
      and (v_status is null
           or (lms_int(v_status) is not null and r."UserFilterStatus" = lms_int(v_status))
           or (lower(v_status) = 'active' and u.isactive = 1)
           or (lower(v_status) = 'inactive' and u.isactive = 0)
           or (lower(v_status) = 'locked' and u.userlocked = 1)
           or (lower(v_status) = 'dormant' and r."ISDORMANT" = 1)));
    open c1 for
        select * from lms_userrows(v_days) r where r."UserId" = any(v_ids)
        order by case when lower(coalesce(v_sortorder, '')) = 'asc' then sortdate end asc,
                 sortdate desc, "UserId" desc
        offset v_offset limit v_size;
    return next c1;
    open c2 for select coalesce(array_length(v_ids, 1), 0) as "count";
    return next c2;
end $$;

-- GetEditedUserData: the user to edit.
create or replace function udpgeteditedusermasterdata(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select r.*, r."ULBCHILDID" as "ULBCHILDID1" from lms_userrows(0) r
        where r."UserId" = v_userid and r."isdelete" = 0;
end $$;

-- GetUesrListForExport and GetUserList: every user that is not deleted.
create or replace function getusermasterexport(v_userid int) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select * from lms_userrows(0) r where r."isdelete" = 0 order by r."UserId";
    return next c;
end $$;

-- GetUserList: the ids of the customers the user works for, comma-separated.
create or replace function getconcatenatedusers(v_userid int, p_concatenated_items out text)
language sql as $$
    select string_agg(customerid::text, ',' order by customerid) from usercustomermapping where userid = v_userid
$$;

-- UserMasterOrclBAL.GetUserTransactionLimit (the schemes' checks): the user's transaction limit.
create or replace function udpgetusertransactionlimit(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select coalesce((select transactionlimit from usermaster where userid = v_userid and isdelete = 0), 0) as "TransactionLimit";
end $$;

-- GetCreatedNUpdatedUserMaster: who made the user and when; when it was last changed.
create or replace function getcreatednupdatedusermaster(v_userid int, v_cursor inout refcursor, v_cursor2 inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select m.firstname as "FirstName", m.lastname as "LastName",
               to_char(u.createddate, 'DD-MM-YYYY HH12:MI AM') as "CreatedDate"
        from usermaster u left join usermaster m on m.userid = u.createdby
        where u.userid = v_userid;
    open v_cursor2 for
        select m.firstname as "FirstName", m.lastname as "LastName",
               to_char(u.updateddate, 'DD-MM-YYYY HH12:MI AM') as "UpdatedDate"
        from usermaster u left join usermaster m on m.userid = u.updatedby
        where u.userid = v_userid and u.updateddate is not null;
end $$;

create or replace function udpgetrolesbyuserid(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select roleid as "roleId" from userrolemapping where userid = v_userid order by roleid;
end $$;

create or replace function getoldrolebyuserid(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select roleid as "roleId" from userrolemappingold where userid = v_userid order by roleid;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Delete and authorization
-- ---------------------------------------------------------------------------------------------
-- DeleteUserMasterById: a delete request, approved or rejected by another user.
create or replace function deleteuserbyid(v_userid int, v_loggedinuserid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_current int;
    v_msg text;
begin
    select reviewstatus into v_current from usermaster where userid = v_userid and isdelete = 0;
    if v_current is null then
        v_msg := 'User does not exist';
    elsif v_userid = v_loggedinuserid then
        v_msg := 'You cannot delete your own user';
    elsif v_current in (1, 4, 7) then
        v_msg := 'A request of this user is awaiting authorization';
    else
        update usermaster set reviewstatus = 7, requestedby = v_loggedinuserid, updatedby = v_loggedinuserid,
                              updateddate = localtimestamp
         where userid = v_userid;
        perform lms_useraudit(v_userid, 'ReviewStatus', v_current::text, '7', 2, v_loggedinuserid);
        v_msg := 'User Delete Request Sent Successfully';
    end if;
    open v_cursor for select v_msg as "Message";
end $$;

-- UserMasterBulkAuthorize / BulkUserAuthorize: v_status 2 approves, 3 rejects the request that the
-- user had when listed (v_reviewstatus); a request that changed since is left alone.
create or replace function bulkusermasterauthorize(p_userid int, v_reviewstatus int, v_status int, v_userid int)
returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
    v_msg text;
begin
    if exists (select 1 from usermaster where userid = p_userid and isdelete = 0 and reviewstatus = v_reviewstatus) then
        v_msg := lms_authorizeuser(p_userid, v_status, v_userid);
    else
        v_msg := 'No request of this user awaits authorization';
    end if;
    open c for select v_msg as "Message";
    return next c;
end $$;

-- sendDeletEmail: CheckerAccess when the logged-in user is not the maker of the request;
-- createdUserId, the maker, is told of the outcome.
create or replace function udpcheckuseraccess(v_userid int, v_loggedinuser int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select (coalesce(u.requestedby, u.createdby) is distinct from v_loggedinuser) as "CheckerAccess",
               coalesce(u.requestedby, u.createdby) as "createdUserId"
        from usermaster u where u.userid = v_userid;
end $$;

-- The SMS to a newly approved user. The password is put in the message only, never stored.
create or replace function passwordmessgesave(v_userid int, v_decryptpassword text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select u.mobilenumber as "MOBILE_NO",
               'Your GFMS user account has been approved.'
               || case when v_decryptpassword is null then '' else ' Your password is ' || v_decryptpassword || '.' end
               || ' Please change it at your first sign-in.' as "MESSAGE"
        from usermaster u where u.userid = v_userid and u.mobilenumber is not null;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Password, unlock
-- ---------------------------------------------------------------------------------------------
create or replace function getuserpassword(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for select password as "Password" from usermaster where userid = v_userid and isdelete = 0;
end $$;

-- UpdatePassword: 'Updated successfully' when the current password is right and the new one is
-- not one of the last three.
create or replace function udpuserpassword(v_userid int, v_currentpassword text, v_password text, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_msg text;
begin
    if not exists (select 1 from usermaster where userid = v_userid and isdelete = 0) then
        v_msg := 'ERROR : User does not exist';
    elsif not exists (select 1 from usermaster where userid = v_userid and password = v_currentpassword) then
        v_msg := 'ERROR : Current password is incorrect';
    else
        v_msg := coalesce(lms_setpassword(v_userid, v_password), 'Updated successfully');
    end if;
    open v_cursor for select v_msg as "Message";
end $$;

-- fnUserPasswordExist: 1 when the password is the current one or one of the last three.
create or replace function udpispasswordexists(v_userid int, v_password text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select case when exists (select 1 from usermaster where userid = v_userid and password = v_password)
                      or v_password in (select h.password from userpasswordhistory h where h.userid = v_userid
                                        order by h.id desc limit 3)
                    then 1 else 0 end as "IsExists";
end $$;

create or replace function unlockuser(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_email text;
begin
    update usermaster set userlocked = 0, invalidattempts = 0, lastinvalidattempt = null, updateddate = localtimestamp
     where userid = v_userid and isdelete = 0
    returning email into v_email;
    delete from unsuccessfulloginattempt where username = v_email;
    open v_cursor for
        select case when v_email is null then 'User does not exist' else 'User unlocked successfully' end as "Message";
end $$;

-- ---------------------------------------------------------------------------------------------
-- Checks of the user form
-- ---------------------------------------------------------------------------------------------
-- UDPISMOBILEEXISTS (the job): 1 the e-mail, 2 the mobile number, 3 the login id (AD user id)
-- belongs to another user; else 0. All three come encrypted.
create or replace function udpisemailmobileexists(v_userid int, v_email text, v_mobile text, v_userlogin text,
                                                  v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select case when exists (select 1 from usermaster where email = v_email and isdelete = 0 and userid <> coalesce(v_userid, 0)) then 1
                    when exists (select 1 from usermaster where mobilenumber = v_mobile and isdelete = 0 and userid <> coalesce(v_userid, 0)) then 2
                    when exists (select 1 from usermaster where aduserid = v_userlogin and isdelete = 0 and userid <> coalesce(v_userid, 0)) then 3
                    else 0 end as "Result";
end $$;

-- fnIsMobileExistsEditMode: 1 when another user has the mobile number (plain, as the form sends it,
-- or encrypted).
create or replace function udpismobileexists(v_userid int, v_mobile text, v_cursor1 inout refcursor)
language plpgsql as $$
begin
    open v_cursor1 for
        select case when exists (select 1 from usermaster where mobilenumber in (v_mobile, lms_encrypt(v_mobile))
                                 and isdelete = 0 and userid <> coalesce(v_userid, 0)) then 1 else 0 end as "Result";
end $$;

create or replace function isnetbankingidexist(v_netbankingloginid text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select case when exists (select 1 from usermaster where netbankingloginid = v_netbankingloginid and isdelete = 0)
                    then 1 else 0 end as "Result";
end $$;

create or replace function getdesignationlist(p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select id as "Id", name as "NAME", value as "VALUE" from empdesignation order by id;
end $$;

create or replace function getgradelist(p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for select id as "Id", name as "NAME", value as "VALUE" from empgrade order by id;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Registration (UserMasterBAL.UserRegisteration, through clsDatabase)
-- ---------------------------------------------------------------------------------------------
-- A self-registered user awaits approval (review status 1). userid: the new id, -1 when the
-- e-mail, -2 when the mobile number is already registered.
create or replace function usersignup(firstname text, middlename text, lastname text, password text, gender text,
                                      birthdate text, email text, mobilenumber text, altmobilenumber text,
                                      address text, altaddress text, countryid int, stateid int, cityid int,
                                      pincode text, userid out int, v_cursor inout refcursor)
language plpgsql as $$
#variable_conflict use_variable
begin
    if email is null or exists (select 1 from usermaster u where u.email = usersignup.email and u.isdelete = 0) then
        userid := -1;
    elsif mobilenumber is not null
          and exists (select 1 from usermaster u where u.mobilenumber = usersignup.mobilenumber and u.isdelete = 0) then
        userid := -2;
    else
        insert into usermaster (username, firstname, middlename, lastname, password, gender, birthdate, email,
                                mobilenumber, altmobilenumber, address, altaddress, countryid, stateid, cityid,
                                pincode, usertype, reviewstatus, passcreationdate, hasresetpassword)
        values (null, usersignup.firstname, usersignup.middlename, usersignup.lastname, usersignup.password,
                usersignup.gender, usersignup.birthdate, usersignup.email, usersignup.mobilenumber,
                usersignup.altmobilenumber, usersignup.address, usersignup.altaddress, usersignup.countryid,
                usersignup.stateid, usersignup.cityid, lms_int(usersignup.pincode), 2, 1, localtimestamp, 1)
        returning usermaster.userid into userid;
        update usermaster set createdby = userid, requestedby = userid where usermaster.userid = usersignup.userid;
        if usersignup.password is not null then
            insert into userpasswordhistory (userid, password) values (usersignup.userid, usersignup.password);
        end if;
        perform lms_useraudit(userid, 'Email', null, usersignup.email, 3, userid);
    end if;
    open v_cursor for select userid as "UserId";
end $$;

-- ---------------------------------------------------------------------------------------------
-- User-account role access (ManageAccess, through clsDatabase)
-- ---------------------------------------------------------------------------------------------
-- XMLData: <rows><UserAccessForAccounts><UserId/><AccountId/><RoleId/></UserAccessForAccounts>...</rows>
create or replace function adduserroleaccessforaccounts(xmldata text, message out text, v_cursor inout refcursor)
language plpgsql as $$
declare
    n int;
begin
    insert into useraccountroleaccess (userid, accountid, roleid)
    select lms_int((xpath('/*/UserId/text()', x))[1]::text), lms_int((xpath('/*/AccountId/text()', x))[1]::text),
           lms_int((xpath('/*/RoleId/text()', x))[1]::text)
    from unnest(xpath('/rows/UserAccessForAccounts', xmldata::xml)) x
    join usermaster u on u.userid = lms_int((xpath('/*/UserId/text()', x))[1]::text)
    join rolemaster r on r.roleid = lms_int((xpath('/*/RoleId/text()', x))[1]::text)
    where lms_int((xpath('/*/AccountId/text()', x))[1]::text) > 0
    on conflict (userid, accountid) do update set roleid = excluded.roleid, createddate = localtimestamp;
    get diagnostics n = row_count;
    message := case when n > 0 then 'User role access saved successfully' else 'No valid user, account and role given' end;
    open v_cursor for select message as "Message";
end $$;

-- ---------------------------------------------------------------------------------------------
-- User-customer mapping (UserCustomerOrclBAL)
-- ---------------------------------------------------------------------------------------------
-- v_XMLData: <UserCustomer><Rows><UserId/><CustomerId/></Rows>...</UserCustomer>, the customers the
-- user v_UserId works for from now on (a row's own UserId is taken when given).
create or replace function udpinsertupdateusercustomer(v_userid int, v_customerid int, v_xmldata text, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_msg text;
begin
    if not exists (select 1 from usermaster where userid = v_userid and isdelete = 0) then
        v_msg := 'User does not exist';
    else
        delete from usercustomermapping where userid = v_userid;
        insert into usercustomermapping (userid, customerid)
        select distinct coalesce(lms_int((xpath('/*/UserId/text()', x))[1]::text), v_userid),
               lms_int((xpath('/*/CustomerId/text()', x))[1]::text)
        from unnest(xpath('/UserCustomer/Rows', v_xmldata::xml)) x
        where lms_int((xpath('/*/CustomerId/text()', x))[1]::text) > 0
        on conflict do nothing;
        v_msg := 'User customer mapping saved successfully';
    end if;
    open v_cursor for select v_msg as "Message";
end $$;

-- GetUserNonMappedUser: approved users not associated with the account.
create or replace function getusernonmappeduser(v_accountid int) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select u.userid as "UserId", lms_userroles(u.userid) as "RoleName", u.firstname as "FirstName",
               u.lastname as "LastName", u.email as "Email"
        from usermaster u
        where u.isdelete = 0 and u.reviewstatus in (2, 5, 6)
          and not exists (select 1 from useraccountmapping m where m.userid = u.userid and m.accountid = v_accountid)
        order by u.userid;
    return next c;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Bulk upload of users (UploadUser, UploadUserfromService) and its checks; the file's values come
-- in plain text.
-- ---------------------------------------------------------------------------------------------
-- The users that have the e-mail (no rows: free). emailexists: their number (UserMasterBAL.fnValidateEmail).
create or replace function udpcheckexistemail(v_email text, emailexists out int, v_cursor inout refcursor)
language plpgsql as $$
begin
    select count(*) into emailexists from usermaster where email in (v_email, lms_encrypt(v_email)) and isdelete = 0;
    open v_cursor for
        select userid as "UserId" from usermaster where email in (v_email, lms_encrypt(v_email)) and isdelete = 0;
end $$;

create or replace function udpusermobileexists(v_mobile text, v_cursor1 inout refcursor)
language plpgsql as $$
begin
    open v_cursor1 for
        select case when exists (select 1 from usermaster where mobilenumber in (v_mobile, lms_encrypt(v_mobile))
                                 and isdelete = 0) then 1 else 0 end as "Result";
end $$;

-- The id of the active role of that name, else 0.
create or replace function udpisroleexists(v_role text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select coalesce((select roleid from rolemaster where lower(rolename) = lower(trim(v_role)) and isactive = 1), 0) as "RoleId";
end $$;

-- The dd-MM-yyyy or yyyy-MM-dd date of a file as yyyy-MM-dd (the form's format), else as given.
create or replace function lms_isodate(p text) returns text
language sql immutable as $$
    select case when trim(p) ~ '^\d{2}-\d{2}-\d{4}$' then substr(trim(p), 7, 4) || '-' || substr(trim(p), 4, 2) || '-' || substr(trim(p), 1, 2)
                else trim(p) end
$$;

-- v_UploadUserXml: <UploadUser><Rows><FirstName/>...<Password (encrypted)/>...<Role (name)/><UserType/>
-- <BankCorpUser/><BranchUser/>...</Rows>...</UploadUser>. Each new e-mail becomes a user awaiting
-- approval; the answer is the number of users made.
create or replace function udpuploaduser(v_uploaduserxml text, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    r record;
    v_id int;
    n int := 0;
begin
    for r in
        select lms_xmltext(x, 'FirstName') as firstname, lms_xmltext(x, 'MiddleName') as middlename,
               lms_xmltext(x, 'LastName') as lastname, (xpath('/*/Password/text()', x))[1]::text as password,
               (xpath('/*/Gender/text()', x))[1]::text as gender, (xpath('/*/BirthDate/text()', x))[1]::text as birthdate,
               (xpath('/*/EmailId/text()', x))[1]::text as email, (xpath('/*/MobileNumber/text()', x))[1]::text as mobile,
               (xpath('/*/OtherNumber/text()', x))[1]::text as othernumber, (xpath('/*/Transaction/text()', x))[1]::text as txnlimit,
               (xpath('/*/Role/text()', x))[1]::text as rolename, (xpath('/*/UserType/text()', x))[1]::text as usertype,
               (xpath('/*/BankCorpUser/text()', x))[1]::text as bankcorpuser, (xpath('/*/BranchUser/text()', x))[1]::text as branchuser,
               (xpath('/*/FinacleUserID/text()', x))[1]::text as finacleuserid,
               (xpath('/*/AssociatedAccountNumber/text()', x))[1]::text as accountnumber,
               lms_xmltext(x, 'Status') as status
        from unnest(xpath('/UploadUser/Rows', v_uploaduserxml::xml)) x
    loop
        if r.email is null or exists (select 1 from usermaster where email = lms_encrypt(trim(r.email)) and isdelete = 0) then
            continue;
        end if;
        insert into usermaster (username, firstname, middlename, lastname, email, password, gender, birthdate,
                                mobilenumber, altmobilenumber, usertype, bankcorpuser, branchuser, transactionlimit,
                                finacleuserid, associatedaccountnumber, isactive, reviewstatus, passcreationdate,
                                hasresetpassword, requestedby, createdby)
        values (trim(r.firstname), lms_encrypt(trim(r.firstname)), lms_encrypt(trim(r.middlename)), lms_encrypt(trim(r.lastname)),
                lms_encrypt(trim(r.email)), r.password, r.gender, lms_encrypt(lms_isodate(r.birthdate)), lms_encrypt(trim(r.mobile)),
                lms_encrypt(trim(r.othernumber)), coalesce(lms_int(r.usertype), 2), coalesce(lms_int(r.bankcorpuser), 0),
                coalesce(lms_int(r.branchuser), 0), coalesce(nullif(trim(r.txnlimit), '')::numeric, 0), r.finacleuserid,
                r.accountnumber, case when lower(coalesce(r.status, '')) in ('0', 'inactive') then 0 else 1 end, 1,
                localtimestamp, 0, v_userid, v_userid)
        returning userid into v_id;
        if r.password is not null then
            insert into userpasswordhistory (userid, password) values (v_id, r.password);
        end if;
        insert into userrolemapping (userid, roleid)
        select v_id, roleid from rolemaster where lower(rolename) = lower(trim(r.rolename)) on conflict do nothing;
        perform lms_useraudit(v_id, 'Email', null, lms_encrypt(trim(r.email)), 4, v_userid);
        n := n + 1;
    end loop;
    open v_cursor for select n::text as "Message";
end $$;

-- ---------------------------------------------------------------------------------------------
-- The users' ULB lists (the ULB tables are the ULB area's, db/35_ulbs.sql)
-- ---------------------------------------------------------------------------------------------
-- GetULBList: the active ULBs the user may work with, with the number of their divisions (child
-- type 1) and zones (type 2).
create or replace function getactiveulbmaster(p_userid int, p_cursor inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select m.id as "ID", m.ulbname as "ULBNAME",
               case when exists (select 1 from ulbchild c where c.ulbid = m.id and c.isdelete = 0) then '1' else '0' end as "HASCHILD",
               (select count(*) from ulbchild c where c.ulbid = m.id and c.isdelete = 0 and c.type = '1')::int as "DIVISIONCHILDRENCOUNT",
               (select count(*) from ulbchild c where c.ulbid = m.id and c.isdelete = 0 and c.type = '2')::int as "ZONECHILDRENCOUNT"
        from ulbmaster m
        where m.isdelete = 0 and m.status = 1 and m.id in (select lms35_userulbs(p_userid))
        order by m.ulbname;
end $$;

-- GetULBDetails: the active ULBs (of the user; 0: all), then their zones, then their divisions.
create or replace function ulbdetails(p_userid int, p_cursor inout refcursor, p_cursorzones inout refcursor,
                                      p_cursordivisions inout refcursor)
language plpgsql as $$
begin
    open p_cursor for
        select m.id as "ULBID", m.ulbname as "ULBNAME" from ulbmaster m
        where m.isdelete = 0 and m.status = 1 and (coalesce(p_userid, 0) = 0 or m.id in (select lms35_userulbs(p_userid)))
        order by m.ulbname;
    open p_cursorzones for
        select c.ulbid as "ULBID", c.id as "zoneId", c.name as "ZoneName" from ulbchild c
        where c.isdelete = 0 and c.type = '2' order by c.ulbid, c.id;
    open p_cursordivisions for
        select c.ulbid as "ULBID", c.id as "DivisionId", c.name as "DivisionName" from ulbchild c
        where c.isdelete = 0 and c.type = '1' order by c.ulbid, c.id;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Customers and branches of users (the tables are the customers' area's, db/30_customers.sql)
-- ---------------------------------------------------------------------------------------------
-- GetCustomerListForUser: every active customer; ucUserId is the user when he works for it.
create or replace function udpgetcustomerlistforuser(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select c.customername as "CustomerName", c.custpkid as "CustPkId", m.userid as "ucUserId",
               c.countryid as "CountryId", c.stateid as "StateId", c.cityid as "CityId",
               c.corporationcode as "CorporationCode", ci.cityname as "CityName", s.statename as "StateName",
               c.status as "status"
        from customermaster c
        left join usercustomermapping m on m.customerid = c.custpkid and m.userid = v_userid
        left join statemaster s on s.stateid = c.stateid
        left join citymaster ci on ci.cityid = c.cityid
        where c.isdelete = 0 and (c.status = 1 or m.userid is not null)
        order by c.customername;
end $$;

-- GetCustomerListForDropdown: the active customers that the signed-in user (v_userid) works for (all
-- of them when he is mapped to none), and those the edited user (v_uid) already works for.
create or replace function udpgetcustomerlistfordropdownwithuser(v_uid int, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_mapped boolean := exists (select 1 from usercustomermapping where userid = v_userid);
begin
    open v_cursor for
        select c.custpkid as "CustPkId", c.customername as "CustomerName", c.status as "status"
        from customermaster c
        where c.isdelete = 0
          and ((c.status = 1 and (not v_mapped or c.custpkid in (select customerid from usercustomermapping where userid = v_userid)))
               or c.custpkid in (select customerid from usercustomermapping where userid = v_uid))
        order by c.customername;
end $$;

-- The upload's checks: the id of the active customer / branch of that name, else 0.
create or replace function udpgetcustidbycustomername(v_customername text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select coalesce((select min(custpkid) from customermaster where lower(customername) = lower(trim(v_customername))
                         and isdelete = 0 and status = 1), 0) as "CustPkId";
end $$;

create or replace function udpgetbranchidbybranchname(v_flag text, v_branchname text, v_branchcode text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select coalesce((select min(branchid) from branchmaster
                         where (lower(branchname) = lower(trim(v_branchname)) or branchcode = trim(v_branchcode))
                           and isdelete = 0 and status = 1), 0) as "BranchId";
end $$;

create or replace function udpgetbranchidbybranchnameforuser(v_flag text, v_branchname text, v_branchcode text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select branchid as "branchid" from branchmaster
        where (lower(branchname) = lower(trim(v_branchname)) or branchcode = trim(v_branchcode)) and isdelete = 0 and status = 1
        order by branchid limit 1;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Accounts of users (accountmaster is the accounts area's, db/40_accounts.sql). Account numbers
-- are stored encrypted; the form may give them plain or as stored.
-- ---------------------------------------------------------------------------------------------
-- SaveUserMasterDetails (GetXmlForAssociatedAcNo): the account of that number and its customer
-- (the customer of that name, else the account's own).
create or replace function getacidandcustidlist(v_corporatename text, v_associatedacnumber text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select coalesce((select min(c.custpkid) from customermaster c where c.isdelete = 0
                         and lower(c.customername) = lower(trim(v_corporatename))), a.customerid, 0) as "CustomerId",
               a.accountid as "AccountId"
        from accountmaster a
        where a.accountnumber in (trim(v_associatedacnumber), lms_encrypt(trim(v_associatedacnumber)))
        order by a.accountid limit 1;
end $$;

-- GetUserAccountMappingData: the user's associated accounts.
create or replace function getuseraccountmappingdata(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select m.useraccountmappingid as "UserAccountmappingId", coalesce(c.customername, '') as "CorporateName",
               a.accountnumber as "AssociatedAcNumber", m.status as "Status"
        from useraccountmapping m
        left join accountmaster a on a.accountid = m.accountid
        left join customermaster c on c.custpkid = m.customerid
        where m.userid = v_userid
        order by m.useraccountmappingid;
end $$;

-- GetAssociatedAcList: the approved active accounts of the customer; with no customer (0), those of
-- the customers the user works for (all, when he is mapped to none).
create or replace function getassociatedaclist(v_userid int, v_customerid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_mapped boolean := exists (select 1 from usercustomermapping where userid = v_userid);
begin
    open v_cursor for
        select a.accountid as "accountid", a.accountnumber as "accountnumber", a.accountname as "accountname"
        from accountmaster a
        where a.accountstatus = 1 and a.reviewstatus in (2, 5, 6, 8, 9)
          and (case when coalesce(v_customerid, 0) <> 0 then a.customerid = v_customerid
                    else not v_mapped or a.customerid in (select customerid from usercustomermapping where userid = v_userid) end)
        order by a.accountid;
end $$;

-- GetAcccountListForUserRole (ManageAccess, through clsDatabase): the accounts the user has a role for.
create or replace function accountlistforuserrole(userid int, v_cursor inout refcursor)
language plpgsql as $$
#variable_conflict use_variable
begin
    open v_cursor for
        select a.accountid as "AccountId", (a.accountstatus = 1) as "AccountStatus", a.accounttype as "AccountType",
               a.accountnumber as "AccountNumber", a.accountdiscription as "AccountDiscription",
               a.currencycode as "CurrencyCode", a.basecurrency as "BaseCurrency", a.foreigncurrency as "ForeignCurrency",
               a.currentbalance as "CurrentBalance"
        from useraccountroleaccess r join accountmaster a on a.accountid = r.accountid
        where r.userid = accountlistforuserrole.userid
        order by a.accountid;
end $$;

-- The upload's check of a government user's associated account: the customer of the account.
create or replace function checkaccountnumber(v_accountnumber text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select a.customerid as "CustomerId" from accountmaster a
        where a.accountnumber in (trim(v_accountnumber), lms_encrypt(trim(v_accountnumber)))
        order by a.accountid limit 1;
end $$;
