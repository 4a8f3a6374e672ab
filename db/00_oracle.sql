-- What Oracle has and PostgreSQL lacks, for the SQL text that the code passes as written.
create or replace view dual as select 'X'::varchar(1) as dummy;

create or replace function nvl(anyelement, anyelement) returns anyelement
language sql immutable as $$ select coalesce($1, $2) $$;
