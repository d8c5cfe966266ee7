-- Stand-in for PosAggregator's SQL Server database (not in the tree; SQL Server can't run here):
-- the POS tables and the procedures sp_Replicate and sp_ClearData in their plainest PostgreSQL
-- form. Loaded (by a superuser, idempotently) into the central database and into each slave
-- database: both hold the same tables; a slave fills them with its own rows (server and
-- source_id empty), the central database keeps copies of the slaves' rows under the slave's
-- name and the slave's row id. sp_replicate reads a slave through dblink (postgresql-contrib).

CREATE EXTENSION IF NOT EXISTS dblink;

CREATE TABLE IF NOT EXISTS pos_event (
    id serial PRIMARY KEY,
    server text,
    source_id int,
    event_time timestamp NOT NULL DEFAULT now(),
    terminal text,
    event_type text,
    data text,
    UNIQUE (server, source_id)
);

CREATE TABLE IF NOT EXISTS pos_master (
    id serial PRIMARY KEY,
    server text,
    source_id int,
    receipt_time timestamp NOT NULL DEFAULT now(),
    terminal text,
    receipt_no text,
    total numeric(14, 2),
    UNIQUE (server, source_id)
);

CREATE TABLE IF NOT EXISTS pos_detail (
    id serial PRIMARY KEY,
    server text,
    source_id int,
    master_id int NOT NULL REFERENCES pos_master (id) ON DELETE CASCADE,
    item text,
    quantity numeric(14, 3),
    price numeric(14, 2),
    UNIQUE (server, source_id)
);

CREATE TABLE IF NOT EXISTS pos_statuslog (
    id serial PRIMARY KEY,
    server text,
    source_id int,
    log_time timestamp NOT NULL DEFAULT now(),
    terminal text,
    status text,
    UNIQUE (server, source_id)
);

-- The highest slave row id copied so far, per slave and table; kept apart from the copies so the
-- clean-up does not make old rows come again.
CREATE TABLE IF NOT EXISTS replication_state (
    server text NOT NULL,
    table_name text NOT NULL,
    last_id int NOT NULL,
    PRIMARY KEY (server, table_name)
);

-- One row per replication run, as sp_replicate returns it.
CREATE TABLE IF NOT EXISTS replication_log (
    id serial PRIMARY KEY,
    server text NOT NULL,
    source text NOT NULL,
    "user" text NOT NULL,
    start_time timestamp NOT NULL,
    finish_time timestamp,
    last_time timestamp,
    event_count int,
    master_count int,
    statuslog_count int,
    detail_count int,
    message text,
    error int
);

-- A value for a libpq connection string, quoted.
CREATE OR REPLACE FUNCTION conninfo_value(p_value text) RETURNS text
LANGUAGE sql IMMUTABLE AS $$
    SELECT '''' || replace(replace(coalesce(p_value, ''), '\', '\\'), '''', '\''') || ''''
$$;

CREATE OR REPLACE FUNCTION replication_last_id(p_server text, p_table text) RETURNS int
LANGUAGE sql STABLE AS $$
    SELECT coalesce((SELECT last_id FROM replication_state WHERE server = p_server AND table_name = p_table), 0)
$$;

-- Remembers the highest slave row id now copied into p_table from p_server.
CREATE OR REPLACE FUNCTION replication_mark(p_server text, p_table text) RETURNS void
LANGUAGE plpgsql AS $$
DECLARE
    v_last int;
BEGIN
    EXECUTE format('SELECT max(source_id) FROM %I WHERE server = $1', p_table) INTO v_last USING p_server;
    INSERT INTO replication_state (server, table_name, last_id)
    VALUES (p_server, p_table, coalesce(v_last, 0))
    ON CONFLICT (server, table_name) DO UPDATE SET last_id = greatest(replication_state.last_id, excluded.last_id);
END
$$;

-- Copies what is new on the slave (rows whose id is above the highest one already copied from
-- it) into the central tables and returns the counts and times of the run.
CREATE OR REPLACE FUNCTION sp_replicate(p_server text, p_datasrc text, p_catalog text, p_user text, p_password text)
RETURNS TABLE (id int, server text, source text, "user" text, starttime timestamp, finishtime timestamp,
               lasttime timestamp, eventcount int, mastercount int, statuslogcount int, detailcount int,
               message text, error int)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
    v_conn text := 'host=' || conninfo_value(p_datasrc) || ' dbname=' || conninfo_value(p_catalog)
        || ' user=' || conninfo_value(p_user) || ' password=' || conninfo_value(p_password);
    v_start timestamp := clock_timestamp();
    v_event int;
    v_master int;
    v_detail int;
    v_statuslog int;
    v_last timestamp;
    v_id int;
BEGIN
    INSERT INTO pos_event (server, source_id, event_time, terminal, event_type, data)
    SELECT p_server, s.id, s.event_time, s.terminal, s.event_type, s.data
    FROM dblink(v_conn, format('SELECT id, event_time, terminal, event_type, data FROM pos_event WHERE id > %s ORDER BY id',
            replication_last_id(p_server, 'pos_event')))
        AS s (id int, event_time timestamp, terminal text, event_type text, data text);
    GET DIAGNOSTICS v_event = ROW_COUNT;
    PERFORM replication_mark(p_server, 'pos_event');

    INSERT INTO pos_master (server, source_id, receipt_time, terminal, receipt_no, total)
    SELECT p_server, s.id, s.receipt_time, s.terminal, s.receipt_no, s.total
    FROM dblink(v_conn, format('SELECT id, receipt_time, terminal, receipt_no, total FROM pos_master WHERE id > %s ORDER BY id',
            replication_last_id(p_server, 'pos_master')))
        AS s (id int, receipt_time timestamp, terminal text, receipt_no text, total numeric);
    GET DIAGNOSTICS v_master = ROW_COUNT;
    PERFORM replication_mark(p_server, 'pos_master');

    INSERT INTO pos_detail (server, source_id, master_id, item, quantity, price)
    SELECT p_server, s.id, m.id, s.item, s.quantity, s.price
    FROM dblink(v_conn, format('SELECT id, master_id, item, quantity, price FROM pos_detail WHERE id > %s ORDER BY id',
            replication_last_id(p_server, 'pos_detail')))
        AS s (id int, master_id int, item text, quantity numeric, price numeric)
    JOIN pos_master m ON m.server = p_server AND m.source_id = s.master_id;
    GET DIAGNOSTICS v_detail = ROW_COUNT;
    PERFORM replication_mark(p_server, 'pos_detail');

    INSERT INTO pos_statuslog (server, source_id, log_time, terminal, status)
    SELECT p_server, s.id, s.log_time, s.terminal, s.status
    FROM dblink(v_conn, format('SELECT id, log_time, terminal, status FROM pos_statuslog WHERE id > %s ORDER BY id',
            replication_last_id(p_server, 'pos_statuslog')))
        AS s (id int, log_time timestamp, terminal text, status text);
    GET DIAGNOSTICS v_statuslog = ROW_COUNT;
    PERFORM replication_mark(p_server, 'pos_statuslog');

    SELECT max(t) INTO v_last FROM (
        SELECT max(event_time) AS t FROM pos_event WHERE server = p_server
        UNION ALL SELECT max(receipt_time) FROM pos_master WHERE server = p_server
        UNION ALL SELECT max(log_time) FROM pos_statuslog WHERE server = p_server) AS times;

    INSERT INTO replication_log (server, source, "user", start_time, finish_time, last_time,
                                 event_count, master_count, statuslog_count, detail_count, message, error)
    VALUES (p_server, p_datasrc || '/' || p_catalog, coalesce(p_user, ''), v_start, clock_timestamp(), v_last,
            v_event, v_master, v_statuslog, v_detail, 'OK', 0)
    RETURNING replication_log.id INTO v_id;

    RETURN QUERY
    SELECT r.id, r.server, r.source, r."user", r.start_time, r.finish_time, r.last_time,
           r.event_count, r.master_count, r.statuslog_count, r.detail_count, r.message, r.error
    FROM replication_log r WHERE r.id = v_id;
END
$$;

-- Deletes the copied data (and the run log) older than p_days days; 0 or less keeps everything.
CREATE OR REPLACE FUNCTION sp_cleardata(p_days int) RETURNS void
LANGUAGE plpgsql AS $$
DECLARE
    v_limit timestamp := now() - make_interval(days => p_days);
BEGIN
    IF p_days <= 0 THEN
        RETURN;
    END IF;
    DELETE FROM pos_event WHERE server IS NOT NULL AND event_time < v_limit;
    DELETE FROM pos_master WHERE server IS NOT NULL AND receipt_time < v_limit;
    DELETE FROM pos_statuslog WHERE server IS NOT NULL AND log_time < v_limit;
    DELETE FROM replication_log WHERE start_time < v_limit;
END
$$;
