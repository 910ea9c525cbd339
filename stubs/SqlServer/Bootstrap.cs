// SQL Server stand-in: speaks TDS and hands T-SQL to PostgreSQL (a replacement for a server that can't be had here).
namespace SqlServerStandIn;

// PostgreSQL helpers that give translated T-SQL its SQL Server meaning. Run once on a new database;
// with --init the public schema is emptied first.
public static class Bootstrap
{
    /// <summary>
    /// In dateadd, the count is cast with ::int, which rounds in PostgreSQL. So dateadd('day', 1.5,
    /// d) adds two days, where SQL Server truncates and adds one. A date part that the CASE lacks
    /// gives NULL, where SQL Server rejects it, and datepart has no week or second part.
    /// encryptbypassphrase writes pgcrypto's OpenPGP format, which SQL Server's DECRYPTBYPASSPHRASE
    /// cannot read, and the reverse holds too. decryptbypassphrase returns text, where SQL Server
    /// returns varbinary.
    /// </summary>
    public const string Sql = @"
DROP SCHEMA IF EXISTS public CASCADE;
DROP CAST IF EXISTS (text AS boolean);
DROP CAST IF EXISTS (text AS integer);
CREATE SCHEMA public;
CREATE EXTENSION citext;
CREATE EXTENSION pgcrypto;

-- rowversion: one sequence for every table, bumped on each update
CREATE SEQUENCE tsql_rowversion;
CREATE FUNCTION tsql_bump_rowversion() RETURNS trigger LANGUAGE plpgsql AS $$
BEGIN
    NEW := jsonb_populate_record(NEW, jsonb_build_object(TG_ARGV[0], nextval('tsql_rowversion')));
    RETURN NEW;
END $$;

-- '+' joins strings
CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);

-- bit columns compared and set with 1/0 and 'True'/'False'
CREATE FUNCTION tsql_bool_eq_int(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 = ($2 <> 0) $$;
CREATE FUNCTION tsql_int_eq_bool(integer, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT ($1 <> 0) = $2 $$;
CREATE FUNCTION tsql_bool_ne_int(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 <> ($2 <> 0) $$;
CREATE FUNCTION tsql_int_ne_bool(integer, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT ($1 <> 0) <> $2 $$;
CREATE OPERATOR = (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = tsql_bool_eq_int, COMMUTATOR = =, NEGATOR = <>);
CREATE OPERATOR = (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = tsql_int_eq_bool, COMMUTATOR = =, NEGATOR = <>);
CREATE OPERATOR <> (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = tsql_bool_ne_int, COMMUTATOR = <>, NEGATOR = =);
CREATE OPERATOR <> (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = tsql_int_ne_bool, COMMUTATOR = <>, NEGATOR = =);
UPDATE pg_cast SET castcontext = 'a' WHERE castsource = 'integer'::regtype AND casttarget = 'boolean'::regtype;
CREATE CAST (text AS boolean) WITH INOUT AS ASSIGNMENT;
CREATE CAST (citext AS boolean) WITH INOUT AS ASSIGNMENT;
CREATE CAST (text AS integer) WITH INOUT AS ASSIGNMENT;
CREATE CAST (citext AS integer) WITH INOUT AS ASSIGNMENT;

-- LIKE on a number column compares the number's text, as SQL Server converts it
CREATE FUNCTION tsql_number_like(double precision, text) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1::text ILIKE $2 $$;
CREATE OPERATOR ~~ (LEFTARG = double precision, RIGHTARG = text, FUNCTION = tsql_number_like);

-- date functions
CREATE FUNCTION getutcdate() RETURNS timestamp LANGUAGE sql STABLE AS $$ SELECT (now() AT TIME ZONE 'utc')::timestamp $$;
CREATE FUNCTION getdate() RETURNS timestamp LANGUAGE sql STABLE AS $$ SELECT localtimestamp $$;

CREATE FUNCTION dateadd(part text, n double precision, d timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$
SELECT CASE part
    WHEN 'year' THEN d + make_interval(years => n::int) WHEN 'yy' THEN d + make_interval(years => n::int) WHEN 'yyyy' THEN d + make_interval(years => n::int)
    WHEN 'month' THEN d + make_interval(months => n::int) WHEN 'mm' THEN d + make_interval(months => n::int) WHEN 'm' THEN d + make_interval(months => n::int)
    WHEN 'week' THEN d + make_interval(weeks => n::int) WHEN 'wk' THEN d + make_interval(weeks => n::int) WHEN 'ww' THEN d + make_interval(weeks => n::int)
    WHEN 'day' THEN d + make_interval(days => n::int) WHEN 'dd' THEN d + make_interval(days => n::int) WHEN 'd' THEN d + make_interval(days => n::int)
    WHEN 'hour' THEN d + make_interval(hours => n::int) WHEN 'hh' THEN d + make_interval(hours => n::int)
    WHEN 'minute' THEN d + make_interval(mins => n::int) WHEN 'mi' THEN d + make_interval(mins => n::int) WHEN 'n' THEN d + make_interval(mins => n::int)
    WHEN 'second' THEN d + make_interval(secs => n::int) WHEN 'ss' THEN d + make_interval(secs => n::int) WHEN 's' THEN d + make_interval(secs => n::int)
END $$;

-- DATEDIFF counts the boundaries crossed between a and b, as SQL Server does
CREATE FUNCTION datediff(part text, a timestamp, b timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
SELECT CASE
    WHEN part IN ('year', 'yy', 'yyyy') THEN (extract(year FROM b) - extract(year FROM a))::int
    WHEN part IN ('month', 'mm', 'm') THEN ((extract(year FROM b) * 12 + extract(month FROM b)) - (extract(year FROM a) * 12 + extract(month FROM a)))::int
    WHEN part IN ('week', 'wk', 'ww') THEN ((b::date - extract(dow FROM b)::int) - (a::date - extract(dow FROM a)::int)) / 7
    WHEN part IN ('day', 'dd', 'd') THEN b::date - a::date
    WHEN part IN ('hour', 'hh') THEN ((extract(epoch FROM date_trunc('hour', b)) - extract(epoch FROM date_trunc('hour', a))) / 3600)::int
    WHEN part IN ('minute', 'mi', 'n') THEN ((extract(epoch FROM date_trunc('minute', b)) - extract(epoch FROM date_trunc('minute', a))) / 60)::int
    WHEN part IN ('second', 'ss', 's') THEN (extract(epoch FROM date_trunc('second', b)) - extract(epoch FROM date_trunc('second', a)))::int
END $$;

CREATE FUNCTION datepart(part text, d timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
SELECT CASE
    WHEN part IN ('year', 'yy', 'yyyy') THEN extract(year FROM d)::int
    WHEN part IN ('month', 'mm', 'm') THEN extract(month FROM d)::int
    WHEN part IN ('day', 'dd', 'd') THEN extract(day FROM d)::int
    WHEN part IN ('hour', 'hh') THEN extract(hour FROM d)::int
    WHEN part IN ('minute', 'mi', 'n') THEN extract(minute FROM d)::int
    WHEN part IN ('weekday', 'dw') THEN extract(dow FROM d)::int + 1
END $$;

-- strings
CREATE FUNCTION len(s text) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT length(rtrim(s)) $$;
CREATE FUNCTION charindex(needle text, haystack text) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT position(lower(needle) IN lower(haystack)) $$;
CREATE FUNCTION stuff(s text, start integer, count integer, replacement text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
SELECT overlay(s PLACING replacement FROM start FOR count) $$;

-- ENCRYPTBYPASSPHRASE / DECRYPTBYPASSPHRASE (NULL on a wrong pass phrase)
CREATE FUNCTION encryptbypassphrase(passphrase text, value text) RETURNS bytea LANGUAGE sql STRICT VOLATILE AS $$
SELECT pgp_sym_encrypt(value, passphrase) $$;
CREATE FUNCTION decryptbypassphrase(passphrase text, value bytea) RETURNS text LANGUAGE plpgsql STRICT IMMUTABLE AS $$
BEGIN
    RETURN pgp_sym_decrypt(value, passphrase);
EXCEPTION WHEN others THEN
    RETURN NULL;
END $$;
";
}
