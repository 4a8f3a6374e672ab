-- Countries, states, cities and financial years (api/CountryApi, api/FinancialYear).
create table if not exists countrymaster (
    countryid   serial primary key,
    countryname varchar(100) not null unique
);

create table if not exists statemaster (
    stateid   serial primary key,
    countryid int not null references countrymaster (countryid),
    statename varchar(100) not null,
    unique (countryid, statename)
);

create table if not exists citymaster (
    cityid   serial primary key,
    stateid  int not null references statemaster (stateid),
    cityname varchar(100) not null,
    unique (stateid, cityname)
);

create table if not exists financialyearmaster (
    id          serial primary key,
    name        varchar(20) not null unique,
    startdate   date not null,
    enddate     date not null,
    iscurrentfy int not null default 0
);

insert into countrymaster (countryid, countryname) values (1, 'India') on conflict do nothing;
insert into statemaster (stateid, countryid, statename) values
    (1, 1, 'Maharashtra'), (2, 1, 'Gujarat'), (3, 1, 'Karnataka')
on conflict do nothing;
insert into citymaster (cityid, stateid, cityname) values
    (1, 1, 'Mumbai'), (2, 1, 'Pune'), (3, 1, 'Nagpur'), (4, 2, 'Ahmedabad'), (5, 2, 'Surat'), (6, 3, 'Bengaluru')
on conflict do nothing;
insert into financialyearmaster (id, name, startdate, enddate, iscurrentfy) values
    (1, '2025-2026', '2025-04-01', '2026-03-31', 0),
    (2, '2026-2027', '2026-04-01', '2027-03-31', 1)
on conflict do nothing;
select setval('countrymaster_countryid_seq', greatest((select max(countryid) from countrymaster), (select last_value from countrymaster_countryid_seq), 1));
select setval('statemaster_stateid_seq', greatest((select max(stateid) from statemaster), (select last_value from statemaster_stateid_seq), 1));
select setval('citymaster_cityid_seq', greatest((select max(cityid) from citymaster), (select last_value from citymaster_cityid_seq), 1));
select setval('financialyearmaster_id_seq', greatest((select max(id) from financialyearmaster), (select last_value from financialyearmaster_id_seq), 1));

create or replace function udpgetcountry(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select countryid as "CountryId", countryname as "CountryName" from countrymaster order by countryname;
end $$;

create or replace function udpgetstatebycountryid(v_countryid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select stateid as "StateId", statename as "StateName" from statemaster
        where countryid = v_countryid order by statename;
end $$;

create or replace function udpgetallstate(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select stateid as "StateId", statename as "StateName" from statemaster order by statename;
end $$;

create or replace function udpgetcitybystateid(v_stateid int, v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for
        select cityid as "CityId", cityname as "CityName" from citymaster
        where stateid = v_stateid order by cityname;
end $$;

create or replace function udpgetallcity(v_cursor inout refcursor) language plpgsql as $$
begin
    open v_cursor for select cityid as "CityId", cityname as "CityName" from citymaster order by cityname;
end $$;

-- p_id 0 lists every financial year; another id lists that year alone.
create or replace function get_financial_year_data(p_cursor inout refcursor, p_id int) language plpgsql as $$
begin
    open p_cursor for
        select id as "Id", name as "Years" from financialyearmaster
        where p_id = 0 or id = p_id order by startdate;
end $$;

create or replace function getfinancialyearmasterdata(p_cursor inout refcursor) language plpgsql as $$
begin
    open p_cursor for
        select id as "ID", name as "NAME", to_char(startdate, 'DD-MM-YYYY') as "STARTDATE",
               to_char(enddate, 'DD-MM-YYYY') as "ENDDATE", iscurrentfy as "ISCURRENTFY"
        from financialyearmaster order by startdate;
end $$;
