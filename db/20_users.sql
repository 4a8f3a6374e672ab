-- Users, sign-in (POST /token) and the login jobs of api/UserLoginAPi.
--
-- Stored values that the code encrypts with clsEncr.Encrypt (e-mail, AD user id, password, names,
-- mobile numbers, birth date, OTPs) are kept as the code sends them: ciphertext. The database never
-- decrypts. clsEncr.Encrypt uses a fixed key and IV, so equal plain texts give equal ciphertexts
-- and the procedures compare ciphertexts.
-- Values the code hands over in plain text and that are secrets (plain OTP, bearer token, mPIN)
-- are kept only as SHA-256 digests.
-- Times are localtimestamp, the stand-in's SYSDATE, which the code compares with DateTime.Now.

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------
create table if not exists rolemaster (
    roleid      serial primary key,
    rolename    varchar(100) not null unique,
    isactive    int not null default 1,
    createdby   int,
    createddate timestamp not null default localtimestamp
);

create table if not exists usermaster (
    userid             serial primary key,
    username           varchar(100),
    firstname          text,                  -- encrypted
    middlename         text,                  -- encrypted
    lastname           text,                  -- encrypted
    email              text not null unique,  -- encrypted; the sign-in name
    email2             text,                  -- encrypted
    aduserid           text,                  -- encrypted; the AD login when AdsLoginEnabled
    netbankingloginid  varchar(100),          -- the SSO user id (getssodetails)
    password           text,                  -- encrypted
    gender             varchar(10),
    birthdate          text,                  -- encrypted, 'yyyy-MM-dd' (forgot password)
    mobilenumber       text,                  -- encrypted, ten digits
    altmobilenumber    text,
    address            text,
    altaddress         text,
    countryid          int,
    stateid            int,
    cityid             int,
    pincode            int,
    employeeid         int not null default 0,
    usertype           int not null default 2, -- 1 bank user, 2 other user (the sign-in page's 0)
    ulbid              int,
    isactive           int not null default 1,
    userstatus         int not null default 1, -- 0 inactive (or dormant)
    isdelete           int not null default 0,
    isdormant          int not null default 0,
    suspended          int not null default 0,
    reviewstatus       int not null default 2, -- 2, 5, 6 may sign in; 8 deleted
    appaccess          int not null default 1, -- 0: no access to this application (IsEmailExist '2')
    -- sign-in attempts
    userlocked         int not null default 0,
    invalidattempts    int not null default 0,
    lastinvalidattempt timestamp,
    -- password
    passcreationdate   timestamp,
    hasresetpassword   int not null default 0, -- 0: the password must be changed (default / expired)
    -- login dates: lastlogindate is the login before the current one (dormancy is counted from it)
    lastlogindate      timestamp,
    currentlogindate   timestamp,
    mobilelastlogin    timestamp,
    -- sign-in OTP (web) and mobile-app OTP: ciphertext for the code, digest for plain-text checks
    userotp            text,
    userotphash        text,
    otptime            timestamp,
    otpverifycount     int not null default 0,
    mobileotp          text,
    mobileotphash      text,
    mobileotptime      timestamp,
    mobileotpverifycount int not null default 0,
    -- forgot / default password OTP
    resetotp           text,
    resetotphash       text,
    resetotptime       timestamp,
    resetotpattempts   int not null default 0,
    -- reset link token (encrypted) checked by ValidateToken
    resettoken         text,
    resettokenexpiry   timestamp,
    -- bearer token of the last GetLoginData (digest), web and mobile-app sessions
    tokenhash          text,
    tokenupdatedon     timestamp,
    sessionid          varchar(50),
    sessionupdatedon   timestamp,
    mobilesessionid    varchar(50),
    mobilesessionupdatedon timestamp,
    -- mobile app PIN (digest)
    mpinhash           text,
    mpinupdatedon      timestamp,
    deviceid           varchar(200),
    mpinattempts       int not null default 0,
    createdby          int,
    createddate        timestamp not null default localtimestamp,
    updatedby          int,
    updateddate        timestamp
);
create index if not exists usermaster_aduserid_idx on usermaster (aduserid);
create index if not exists usermaster_sessionid_idx on usermaster (sessionid);
create index if not exists usermaster_mobilesessionid_idx on usermaster (mobilesessionid);
create index if not exists usermaster_tokenhash_idx on usermaster (tokenhash);

create table if not exists userrolemapping (
    userid int not null references usermaster (userid),
    roleid int not null references rolemaster (roleid),
    primary key (userid, roleid)
);

-- Every password a user has had (encrypted), newest last; a new password may not repeat the last 3.
create table if not exists userpasswordhistory (
    id          serial primary key,
    userid      int not null references usermaster (userid),
    password    text not null,
    createddate timestamp not null default localtimestamp
);
create index if not exists userpasswordhistory_userid_idx on userpasswordhistory (userid, id);

-- Failed sign-ins by the (encrypted) e-mail that was typed, known user or not.
create table if not exists unsuccessfulloginattempt (
    id          serial primary key,
    username    text not null,
    userid      int,
    attemptedon timestamp not null default localtimestamp
);
create index if not exists unsuccessfulloginattempt_username_idx on unsuccessfulloginattempt (username);

-- Hand-over rows written by SetDataForDashboard (the password it sends is not kept).
create table if not exists userdashboardsession (
    id          serial primary key,
    username    text,
    useridenc   text,
    ip          varchar(64),
    token       text,
    sessionid   varchar(50),
    createdon   timestamp not null default localtimestamp
);

-- ---------------------------------------------------------------------------------------------
-- Seeds: the administrator, a locked user (both password Admin@12345) and the role.
-- Ciphertexts are clsEncr.Encrypt of: admin@lmsbank.local, locked@lmsbank.local, Admin@12345,
-- 9999999999, 9999999998, System, Administrator, Locked, User, 1990-01-01.
-- ---------------------------------------------------------------------------------------------
insert into rolemaster (roleid, rolename, isactive, createdby) values (1, 'Administrator', 1, 1)
on conflict do nothing;

insert into usermaster (userid, username, firstname, lastname, email, password, gender, birthdate,
                        mobilenumber, countryid, stateid, cityid, pincode, employeeid, usertype,
                        isactive, userstatus, reviewstatus, appaccess, userlocked, invalidattempts,
                        passcreationdate, hasresetpassword, createdby)
values
    (1, 'admin', 'XARBsitHzVogG6Q/kDNhKA==', 'g9P4lElQ0yxNcYXLl9baX4R/Qof3blHIRV18JsaZ6bg=',
     'DMssB48KFgeFXProf//dUzKPUM3O+zx+q/Gh2YDngLUJo5awCzEEMEXQ12Umrt0m',
     'DU0eZRujcNyyqtYAzc5ZIvti4dQX9qLcKh7YHm+lUwE=', 'M', 'AIJTdlEb53kgBae838FTQCNM/Xl7O0hdhZFDpAE6fJ8=',
     '4HoUn014jPmJ4D0EwW07jgXS8NmLYiUJjY14oBsUPO8=', 1, 1, 1, 400001, 1, 2,
     1, 1, 2, 1, 0, 0, localtimestamp, 1, 1),
    (2, 'locked', 'urGixkAFYP0NQwDyrp1zEQ==', 'WPxIcn8GjrnrGMm7uTV39A==',
     'm7BZq85srFDMPaKImtKsm3f2t7WG7v59IVVbRHHCDTA5eXM+FcP6iOIj7wu7CpC5',
     'DU0eZRujcNyyqtYAzc5ZIvti4dQX9qLcKh7YHm+lUwE=', 'M', 'AIJTdlEb53kgBae838FTQCNM/Xl7O0hdhZFDpAE6fJ8=',
     '4HoUn014jPmJ4D0EwW07jlpN5qY29a+0FmcKGO2S9w0=', 1, 1, 1, 400001, 2, 2,
     1, 1, 2, 1, 1, 3, localtimestamp, 1, 1)
on conflict do nothing;

insert into userrolemapping (userid, roleid) values (1, 1) on conflict do nothing;

insert into userpasswordhistory (userid, password, createddate)
select u.userid, u.password, coalesce(u.passcreationdate, localtimestamp) from usermaster u
where u.userid in (1, 2)
  and not exists (select 1 from userpasswordhistory h where h.userid = u.userid);

select setval('rolemaster_roleid_seq', greatest((select max(roleid) from rolemaster), (select last_value from rolemaster_roleid_seq), 1));
select setval('usermaster_userid_seq', greatest((select max(userid) from usermaster), (select last_value from usermaster_userid_seq), 1));

-- ---------------------------------------------------------------------------------------------
-- Internal helpers (not called by the code)
-- ---------------------------------------------------------------------------------------------
-- Digest of a plain OTP / PIN, bound to the user.
create or replace function lms_secrethash(p_userid int, p_secret text) returns text
language sql immutable as $$
    select case when p_secret is null then null
                else encode(sha256(convert_to(p_userid::text || ':' || p_secret, 'UTF8')), 'hex') end
$$;

-- Sets a new (encrypted) password after the history check. Returns null when done, else the error.
create or replace function lms_setpassword(p_userid int, p_password text) returns text
language plpgsql as $$
begin
    if p_password is null then
        return 'ERROR : Password is required';
    end if;
    if not exists (select 1 from usermaster where userid = p_userid) then
        return 'ERROR : User does not exist';
    end if;
    if exists (select 1 from usermaster where userid = p_userid and password = p_password)
       or p_password in (select h.password from userpasswordhistory h where h.userid = p_userid
                         order by h.id desc limit 3) then
        return 'ERROR : New password must not be the same as any of the last 3 passwords';
    end if;
    update usermaster
       set password = p_password, passcreationdate = localtimestamp, hasresetpassword = 1,
           invalidattempts = 0, updateddate = localtimestamp
     where userid = p_userid;
    insert into userpasswordhistory (userid, password) values (p_userid, p_password);
    return null;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Sign-in: POST /token (UserMasterRepository, UnSuccessAtmOrclBAL)
-- ---------------------------------------------------------------------------------------------
-- '1' the user may sign in, '0' no such (or deleted) user, '2' no access to this application.
-- v_isSSO, v_random and v_ip are not needed to answer; v_aduserid (ADS sign-in) also matches the AD id.
create or replace function udpuseremailidexist(v_email text, v_issso text, v_random text, v_ip text,
                                               v_aduserid text, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_access int;
begin
    select u.appaccess into v_access from usermaster u
    where (u.email = v_email or (v_aduserid is not null and u.aduserid = v_aduserid))
      and u.isdelete = 0 and u.reviewstatus <> 8
    order by (u.email = v_email) desc limit 1;
    open v_cursor for
        select case when v_access is null then '0' when v_access = 1 then '1' else '2' end as "IsEmailExist";
end $$;

-- Always one row; UserExist 0 (and userid 0) for an unknown or deleted user.
create or replace function udpcheckuserforauthentication(v_email text, v_issso text, v_isads text,
                                                         v_cursor inout refcursor)
language plpgsql as $$
declare
    u usermaster%rowtype;
begin
    select * into u from usermaster m
    where (m.email = v_email or (v_isads = '1' and m.aduserid = v_email))
      and m.isdelete = 0 and m.reviewstatus <> 8
    order by (m.email = v_email) desc limit 1;
    open v_cursor for
        select case when u.userid is null then 0 else 1 end as "UserExist",
               coalesce(u.userid, 0) as "userid",
               u.password as "Password",
               coalesce(u.suspended, 0) as "suspended",
               coalesce(u.reviewstatus, 0) as "reviewstatus";
end $$;

-- Records a failed sign-in for the typed (encrypted) e-mail; a known user's count goes up and the
-- user is locked at 3. Returns the count. The password that was typed is not kept.
create or replace function sp_invalidatemptuser(v_username text, v_password text, v_message inout refcursor)
language plpgsql as $$
declare
    v_userid int;
    v_count int;
begin
    select userid into v_userid from usermaster where email = v_username;
    insert into unsuccessfulloginattempt (username, userid) values (coalesce(v_username, ''), v_userid);
    if v_userid is not null then
        update usermaster
           set invalidattempts = invalidattempts + 1, lastinvalidattempt = localtimestamp,
               userlocked = case when invalidattempts + 1 >= 3 then 1 else userlocked end
         where userid = v_userid
        returning invalidattempts into v_count;
    else
        select count(*) into v_count from unsuccessfulloginattempt
        where username = coalesce(v_username, '') and attemptedon > localtimestamp - interval '1 day';
    end if;
    open v_message for select v_count as "InvalidAttempts";
end $$;

-- Called with no cursor parameter; the code reads the implicit result's "userLocked".
-- p_isresetinvalidattempts 1 (right password): the count goes back to 0 unless the user is locked.
-- 0 (wrong password): the user is locked once the count has reached 3.
create or replace function lockuser(p_userid int, p_isresetinvalidattempts int) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    if p_isresetinvalidattempts = 1 then
        update usermaster set invalidattempts = 0 where userid = p_userid and userlocked = 0;
    else
        update usermaster set userlocked = 1 where userid = p_userid and invalidattempts >= 3;
    end if;
    open c for select coalesce((select userlocked from usermaster where userid = p_userid), 0) as "userLocked";
    return next c;
end $$;

-- Clears the failed sign-ins of the (encrypted) e-mail. It does not unlock a locked user.
create or replace function removeunsuccessatm(v_username text) returns int
language plpgsql as $$
declare
    n int;
begin
    delete from unsuccessfulloginattempt where username = v_username;
    get diagnostics n = row_count;
    update usermaster set invalidattempts = 0 where email = v_username and userlocked = 0;
    return n;
end $$;

-- ---------------------------------------------------------------------------------------------
-- GetLoginData (LoginOrclBAL.GetLoginData, UserMasterOrclBAL.UpdateTokenInDb)
-- ---------------------------------------------------------------------------------------------
-- Keeps a digest of the bearer token the client signed in with.
create or replace function udpupdatetoken(p_username text, p_token text) returns int
language plpgsql as $$
declare
    n int;
begin
    update usermaster
       set tokenhash = case when p_token is null then null else encode(sha256(convert_to(p_token, 'UTF8')), 'hex') end,
           tokenupdatedon = localtimestamp
     where email = p_username;
    get diagnostics n = row_count;
    return n;
end $$;

-- Called before spUserLogin: the login in progress becomes the "last login".
create or replace function udpupdatelastlogindate(v_email text) returns int
language plpgsql as $$
declare
    n int;
begin
    update usermaster set lastlogindate = coalesce(currentlogindate, lastlogindate) where email = v_email;
    get diagnostics n = row_count;
    return n;
end $$;

-- '1' when the user has a web session that was set in the last 30 minutes.
create or replace function getsessionid(p_email text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select case when exists (select 1 from usermaster where email = p_email and sessionid is not null
                                 and sessionupdatedon > localtimestamp - interval '30 minutes')
                    then '1' else '0' end as "IsUserLoggedIn";
end $$;

-- v_usertype: 1 bank user, 2 other user (the code turns the sign-in page's 0 into 2).
-- Password is returned empty on purpose: the code would hand the stored password to the browser.
create or replace function spuserlogin(v_email text, v_usertype int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select u.userid as "UserId", u.firstname as "FirstName", u.lastname as "LastName",
               null::text as "Password", u.email as "Email", u.employeeid as "EmployeeId",
               u.username as "UserName", u.middlename as "MiddleName", u.gender as "Gender",
               u.mobilenumber as "MobileNumber", u.altmobilenumber as "AltMobileNumber",
               u.address as "Address", null::text as "ulbname", u.altaddress as "AlternateAddress",
               coalesce(u.countryid, 0) as "CountryId", coalesce(u.stateid, 0) as "StateId",
               coalesce(u.cityid, 0) as "CityId", coalesce(u.pincode, 0) as "Pincode",
               u.isactive as "IsActive", u.usertype as "UserType",
               coalesce((select string_agg(r.rolename, ',' order by r.roleid)
                         from userrolemapping m join rolemaster r on r.roleid = m.roleid
                         where m.userid = u.userid), '') as "RoleName",
               u.isdelete as "Isdelete", u.userstatus as "UserStatus", u.isdormant as "IsDormant",
               u.lastlogindate as "LastLoginDate", u.mobilelastlogin as "MOBILELASTLOGIN",
               u.passcreationdate as "passcreationdate", u.reviewstatus as "reviewstatus"
        from usermaster u
        where u.email = v_email and (v_usertype is null or u.usertype = v_usertype);
end $$;

-- v_resetpass 1 (password expired): the user must change the password (HasResetPassword 0).
create or replace function udpupdatecurrentlogindate(v_email text, v_resetpass int, v_ismobile int) returns int
language plpgsql as $$
declare
    n int;
begin
    update usermaster
       set currentlogindate = case when v_ismobile = 1 then currentlogindate else localtimestamp end,
           mobilelastlogin  = case when v_ismobile = 1 then localtimestamp else mobilelastlogin end,
           hasresetpassword = case when v_resetpass = 1 then 0 else hasresetpassword end
     where email = v_email;
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function udpupdateuserdormantstatus(v_id int) returns int
language plpgsql as $$
declare
    n int;
begin
    update usermaster set isdormant = 1, userstatus = 0, updateddate = localtimestamp where userid = v_id;
    get diagnostics n = row_count;
    return n;
end $$;

-- SSO sign-in (user type -11): the user whose net-banking login id is the SSO user id.
create or replace function getssodetails(p_ssouserid text) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select u.email as "Email", u.usertype as "usertype" from usermaster u
        where u.netbankingloginid = p_ssouserid and u.isdelete = 0;
    return next c;
end $$;

create or replace function updatesessionid(p_email text, p_sessionid text) returns int
language plpgsql as $$
declare
    n int;
begin
    update usermaster set sessionid = p_sessionid, sessionupdatedon = localtimestamp where email = p_email;
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function updateapksessionid(p_email text, p_sessionid text) returns int
language plpgsql as $$
declare
    n int;
begin
    update usermaster set mobilesessionid = p_sessionid, mobilesessionupdatedon = localtimestamp
     where email = p_email;
    get diagnostics n = row_count;
    return n;
end $$;

-- ---------------------------------------------------------------------------------------------
-- OTPs (LoginOrclBAL.GenerateOTP / GenerateOTPForMobile / VerifyOTP). The code checks the OTP
-- and its 5-minute validity; an OTP can be read for checking 5 times, then it is void.
-- ---------------------------------------------------------------------------------------------
-- Stores the sign-in OTP; returns the number (as the code passed it, "91" + mobile) and the SMS.
create or replace function udpgenerateotp(v_userid int, v_mobilenumber text, v_otpnumber text,
                                          v_encryptotpnumber text, v_encryptmobilenumber text,
                                          v_cursor inout refcursor)
language plpgsql as $$
declare
    n int;
begin
    update usermaster
       set userotp = v_encryptotpnumber, userotphash = lms_secrethash(v_userid, v_otpnumber),
           otptime = localtimestamp, otpverifycount = 0
     where userid = v_userid and isdelete = 0 and v_encryptotpnumber is not null;
    get diagnostics n = row_count;
    open v_cursor for
        select v_mobilenumber as "MOBILE_NO",
               v_otpnumber || ' is your OTP to sign in to GFMS. It is valid for 5 minutes. Do not share it with anyone.' as "MESSAGE"
        where n > 0;
end $$;

create or replace function udpgeneratemobileotp(v_userid int, v_mobilenumber text, v_otpnumber text,
                                                v_encryptotpnumber text, v_encryptmobilenumber text,
                                                v_cursor inout refcursor)
language plpgsql as $$
declare
    n int;
begin
    update usermaster
       set mobileotp = v_encryptotpnumber, mobileotphash = lms_secrethash(v_userid, v_otpnumber),
           mobileotptime = localtimestamp, mobileotpverifycount = 0
     where userid = v_userid and isdelete = 0 and v_encryptotpnumber is not null;
    get diagnostics n = row_count;
    open v_cursor for
        select v_mobilenumber as "MOBILE_NO",
               v_otpnumber || ' is your OTP to sign in to the GFMS app. It is valid for 5 minutes. Do not share it with anyone.' as "MESSAGE"
        where n > 0;
end $$;

-- The user and the stored OTPs for VerifyOTP. Password is returned empty on purpose (the code
-- would decrypt it into the response).
create or replace function spuserloginforotp(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    update usermaster set otpverifycount = otpverifycount + 1 where userid = v_userid and userotp is not null;
    update usermaster set userotp = null, userotphash = null, otptime = null
     where userid = v_userid and otpverifycount > 5;
    update usermaster set mobileotpverifycount = mobileotpverifycount + 1 where userid = v_userid and mobileotp is not null;
    update usermaster set mobileotp = null, mobileotphash = null, mobileotptime = null
     where userid = v_userid and mobileotpverifycount > 5;
    open v_cursor for
        select u.userid as "UserId", u.firstname as "FirstName", u.lastname as "LastName",
               null::text as "Password", u.email as "Email", u.employeeid as "EmployeeId",
               u.username as "UserName", u.middlename as "MiddleName", u.gender as "Gender",
               u.mobilenumber as "MobileNumber", u.altmobilenumber as "AltMobileNumber",
               u.address as "Address", u.altaddress as "AlternateAddress",
               coalesce(u.countryid, 0) as "CountryId", coalesce(u.stateid, 0) as "StateId",
               coalesce(u.cityid, 0) as "CityId", coalesce(u.pincode, 0) as "Pincode",
               u.isactive as "IsActive", u.usertype as "UserType",
               u.userotp as "UserOTP", u.otptime as "OTPTime",
               u.mobileotp as "MobileOTP", u.mobileotptime as "MobileOTPTime",
               u.reviewstatus as "reviewstatus", u.hasresetpassword as "HasResetPassword"
        from usermaster u
        where u.userid = v_userid and u.isdelete = 0;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Forgot password, default password, password change
-- ---------------------------------------------------------------------------------------------
-- Always one row: UserExist 1 and the id when e-mail, mobile number and birth date (all encrypted)
-- belong to one user; else 0, 0. v_fromauth is not needed.
create or replace function udpforgotpassword(v_email text, v_mobilenumber text, v_dob text, v_fromauth int,
                                             v_cursor inout refcursor)
language plpgsql as $$
declare
    v_userid int;
begin
    select userid into v_userid from usermaster
    where email = v_email and mobilenumber = v_mobilenumber and birthdate = v_dob
      and isdelete = 0 and reviewstatus <> 8;
    open v_cursor for
        select case when v_userid is null then 0 else 1 end as "UserExist", coalesce(v_userid, 0) as "UserId";
end $$;

-- Stores the password-reset OTP. MOBILE_NO is the stored (encrypted) mobile number.
create or replace function addresetpasswordotp(v_userid int, v_otp text, v_encryptotpnumber text,
                                               v_cursor inout refcursor)
language plpgsql as $$
declare
    n int;
begin
    update usermaster
       set resetotp = v_encryptotpnumber, resetotphash = lms_secrethash(v_userid, v_otp),
           resetotptime = localtimestamp, resetotpattempts = 0
     where userid = v_userid and isdelete = 0 and reviewstatus <> 8 and v_encryptotpnumber is not null;
    get diagnostics n = row_count;
    open v_cursor for
        select u.mobilenumber as "MOBILE_NO",
               v_otp || ' is your OTP to reset your GFMS password. It is valid for 5 minutes. Do not share it with anyone.' as "MESSAGE"
        from usermaster u where u.userid = v_userid and n > 0;
end $$;

-- The reset-link token (encrypted) of the user: "Token matched", "Token expired" or "Invalid token".
create or replace function validatetoken(v_token text, v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select case when u.userid is null or u.resettoken is null or v_token is null or u.resettoken <> v_token
                    then 'Invalid token'
                    when u.resettokenexpiry is not null and u.resettokenexpiry < localtimestamp then 'Token expired'
                    else 'Token matched' end as "tokenMessage"
        from (select 1) one left join usermaster u on u.userid = v_userid and u.isdelete = 0;
end $$;

-- Checks the reset OTP for UDPRESETUSER*PASSWORD. p_encotp: the encrypted OTP; p_plainotp: the
-- plain OTP (also accepted: the sign-in OTP). Returns null when it matches, else the error.
create or replace function lms_checkresetotp(p_userid int, p_encotp text, p_plainotp text) returns text
language plpgsql as $$
declare
    u usermaster%rowtype;
    v_limit timestamp := localtimestamp - interval '5 minutes';
begin
    select * into u from usermaster where userid = p_userid and isdelete = 0 and reviewstatus <> 8;
    if u.userid is null then
        return 'ERROR : User does not exist';
    end if;
    if (p_encotp is not null and u.resetotp = p_encotp)
       or (p_plainotp is not null and u.resetotphash = lms_secrethash(p_userid, p_plainotp)) then
        if u.resetotptime < v_limit then
            update usermaster set resetotp = null, resetotphash = null, resetotptime = null where userid = p_userid;
            return 'ERROR : OTP Expired';
        end if;
        return null;
    end if;
    if p_plainotp is not null and u.userotphash = lms_secrethash(p_userid, p_plainotp) then
        if u.otptime < v_limit then
            return 'ERROR : OTP Expired';
        end if;
        return null;
    end if;
    update usermaster set resetotpattempts = resetotpattempts + 1 where userid = p_userid;
    update usermaster set resetotp = null, resetotphash = null, resetotptime = null
     where userid = p_userid and resetotpattempts >= 5;
    return 'ERROR : Invalid OTP';
end $$;

-- UpdateDefaultPassword: the OTP comes in plain text.
create or replace function udpresetuserdefaultpassword(v_userid int, v_otp text, v_password text,
                                                       v_cursor inout refcursor)
language plpgsql as $$
declare
    v_result text;
begin
    v_result := lms_checkresetotp(v_userid, null, v_otp);
    if v_result is null then
        v_result := lms_setpassword(v_userid, v_password);
    end if;
    if v_result is null then
        update usermaster set resetotp = null, resetotphash = null, resetotptime = null, resetotpattempts = 0,
                              userotp = null, userotphash = null, otptime = null
         where userid = v_userid;
        v_result := 'Password Updated successfully';
    end if;
    open v_cursor for select v_result as "Result";
end $$;

-- UpdateForgotPassword: the OTP comes encrypted.
create or replace function udpresetuserforgotpassword(v_userid int, v_otp text, v_password text,
                                                      v_cursor inout refcursor)
language plpgsql as $$
declare
    v_result text;
begin
    v_result := lms_checkresetotp(v_userid, v_otp, null);
    if v_result is null then
        v_result := lms_setpassword(v_userid, v_password);
    end if;
    if v_result is null then
        update usermaster set resetotp = null, resetotphash = null, resetotptime = null, resetotpattempts = 0
         where userid = v_userid;
        v_result := 'Password Updated successfully';
    end if;
    open v_cursor for select v_result as "Result";
end $$;

-- The "password changed" SMS. MOBILE_NO is the mobile number in plain text, for the SMS.
create or replace function generateresetpasswordsms(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select lms_acl_plain(u.mobilenumber) as "MOBILE_NO",
               'Your GFMS password was changed on ' || to_char(coalesce(u.passcreationdate, localtimestamp), 'DD-MM-YYYY HH24:MI')
               || '. If you did not do this, please contact your branch.' as "MESSAGE"
        from usermaster u where u.userid = v_userid and u.isdelete = 0 and u.mobilenumber is not null;
end $$;

-- UpdtePassword: no result is read, so a refused change raises an error.
create or replace function updatepassword(v_password text, v_userid int) returns int
language plpgsql as $$
declare
    v_result text;
begin
    v_result := lms_setpassword(v_userid, v_password);
    if v_result is not null then
        raise exception '%', v_result;
    end if;
    return 1;
end $$;

-- ---------------------------------------------------------------------------------------------
-- Mobile app: mPIN, sessions, logout; dashboard hand-over; token and session checks
-- ---------------------------------------------------------------------------------------------
create or replace function updatempin(v_mpin text, v_deviceid text, v_userid int) returns int
language plpgsql as $$
declare
    n int;
begin
    if v_mpin is null then
        raise exception 'mPin is required';
    end if;
    update usermaster
       set mpinhash = lms_secrethash(v_userid, v_mpin), deviceid = v_deviceid,
           mpinupdatedon = localtimestamp, mpinattempts = 0
     where userid = v_userid and isdelete = 0;
    get diagnostics n = row_count;
    if n = 0 then
        raise exception 'User does not exist';
    end if;
    return n;
end $$;

-- A wrong mPIN: counts it; at 3 the mPIN is blocked until a new one is set (UPDATEMPIN).
create or replace function handlemobilepinattempt(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_count int;
begin
    update usermaster set mpinattempts = mpinattempts + 1 where userid = v_userid and isdelete = 0
    returning mpinattempts into v_count;
    open v_cursor for
        select case when v_count is null then 'Error: User does not exist'
                    when v_count >= 3 then 'mPIN blocked after 3 wrong attempts. Please set a new mPIN.'
                    else 'Invalid mPIN. ' || (3 - v_count) || ' attempt(s) left.' end as "RESULT";
end $$;

-- ResetMobilePinAttempt: clears the wrong-mPIN count.
create or replace function resetmobilepinattempt(v_userid int, v_cursor inout refcursor)
language plpgsql as $$
declare
    v_found int;
begin
    update usermaster set mpinattempts = 0 where userid = v_userid and isdelete = 0
    returning userid into v_found;
    open v_cursor for
        select case when v_found is null then 'Error: User does not exist'
                    else 'mPIN attempts reset.' end as "RESULT";
end $$;

-- ValidateMpin: status 'TRUE' when the mPIN (and the device, if one was registered) match and the
-- mPIN is not blocked; a right mPIN clears the wrong-attempt count.
create or replace function validate_user_login(p_mpin text, p_userid int, p_deviceid text, v_cursor inout refcursor)
language plpgsql as $$
declare
    u usermaster%rowtype;
    v_ok boolean;
    v_msg text;
begin
    select * into u from usermaster where userid = p_userid and isdelete = 0;
    if u.userid is null or u.mpinhash is null then
        v_ok := false; v_msg := 'mPin is not set';
    elsif u.mpinattempts >= 3 then
        v_ok := false; v_msg := 'mPIN blocked. Please set a new mPIN.';
    elsif u.mpinhash <> coalesce(lms_secrethash(p_userid, p_mpin), '') then
        v_ok := false; v_msg := 'Invalid mPin';
    elsif u.deviceid is not null and u.deviceid is distinct from p_deviceid then
        v_ok := false; v_msg := 'Device not registered for this mPin';
    else
        v_ok := true; v_msg := 'Valid mPin';
        update usermaster set mpinattempts = 0 where userid = p_userid;
    end if;
    open v_cursor for
        select v_msg as "Message", case when v_ok then 'TRUE' else 'FALSE' end as "status",
               coalesce(u.mpinupdatedon, localtimestamp) as "MPINUPDATEDON";
end $$;

create or replace function mobilesessionlogout(v_userid int, v_sessionid text) returns int
language plpgsql as $$
declare
    n int;
begin
    update usermaster set mobilesessionid = null, mobilesessionupdatedon = localtimestamp
     where userid = v_userid and mobilesessionid = v_sessionid;
    get diagnostics n = row_count;
    return n;
end $$;

-- SetDataForDashboard: keeps the hand-over row; v_pass is deliberately not stored.
create or replace function updateusertokendashboard(v_username text, v_pass text, v_ip text, v_useridenc text,
                                                    v_token text, v_sessionid text) returns int
language plpgsql as $$
begin
    insert into userdashboardsession (username, useridenc, ip, token, sessionid)
    values (v_username, v_useridenc, v_ip, v_token, v_sessionid);
    return 1;
end $$;

-- 1 when the bearer token is the one last registered by GetLoginData (UDPUpdateToken).
create or replace function udpcheckusertoken(p_token text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select case when p_token is not null and exists (
                    select 1 from usermaster where tokenhash = encode(sha256(convert_to(p_token, 'UTF8')), 'hex')
                    and isdelete = 0 and userlocked = 0) then 1 else 0 end as "IsValid";
end $$;

create or replace function checkusersession(p_sessionid text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select case when p_sessionid is not null and exists (
                    select 1 from usermaster where sessionid = p_sessionid and isdelete = 0 and userlocked = 0)
               then 1 else 0 end as "IsValid";
end $$;

create or replace function checkuserapksession(p_sessionid text, v_cursor inout refcursor)
language plpgsql as $$
begin
    open v_cursor for
        select case when p_sessionid is not null and exists (
                    select 1 from usermaster where mobilesessionid = p_sessionid and isdelete = 0 and userlocked = 0)
               then 1 else 0 end as "IsValid";
end $$;

-- The live mobile-app session (30 minutes from when it was set): TID the session id, TExp its end,
-- UID / LoginUserId the user id, UType the user type, PID the user's first role. p_userip is not kept
-- by the mobile sign-in, so it is not compared.
create or replace function getmobilesessions(p_msessionid text, p_userip text) returns setof refcursor
language plpgsql as $$
declare
    c refcursor;
begin
    open c for
        select u.mobilesessionid as "TID",
               to_char(u.mobilesessionupdatedon + interval '30 minutes', 'YYYY-MM-DD HH24:MI:SS') as "TExp",
               u.userid::text as "UID", u.usertype::text as "UType",
               (select min(m.roleid) from userrolemapping m where m.userid = u.userid)::text as "PID",
               u.userid::text as "LoginUserId"
        from usermaster u
        where p_msessionid is not null and u.mobilesessionid = p_msessionid and u.isdelete = 0
          and u.userlocked = 0 and u.mobilesessionupdatedon > localtimestamp - interval '30 minutes';
    return next c;
end $$;
