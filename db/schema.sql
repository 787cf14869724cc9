create sequence if not exists clan_id_seq;

create table if not exists clans (
    id    text primary key default 'clan' || nextval('clan_id_seq') check (id like 'clan%'),
    name  text not null check (btrim(name) <> ''),
    owner text not null,
    score integer not null default 0
);
create unique index if not exists clans_name_key on clans (lower(name));

create table if not exists players (
    id    text primary key check (id like 'w%'),
    name  text not null default '',
    score integer not null default 0,
    clan  text references clans (id) on delete set null
);
create index if not exists players_clan_idx on players (clan);

create or replace view clan_ranking as
select c.id, c.name, coalesce(o.name, '') as owner, c.owner as ownerid,
       (select count(*) from players m where m.clan = c.id)::integer as members,
       (row_number() over (order by c.score desc, c.name))::integer as place,
       c.score
from clans c left join players o on o.id = c.owner;

create or replace function getClansTop(p_player text, p_count integer)
returns table (id text, name text, owner text, ownerid text, members integer, place integer, score integer)
language sql stable as $$
    select r.id, r.name, r.owner, r.ownerid, r.members, r.place, r.score
    from clan_ranking r
    where p_count < 0 or r.place <= p_count
       or r.id = (select p.clan from players p where p.id = p_player)
    order by r.place;
$$;

create or replace function getMyClan(p_player text)
returns table (id text, name text, owner text, ownerid text, members integer, place integer, score integer)
language sql stable as $$
    select coalesce(r.id, 'noclan'), coalesce(r.name, ''), coalesce(r.owner, ''), coalesce(r.ownerid, ''),
           coalesce(r.members, 0), coalesce(r.place, 0), coalesce(r.score, 0)
    from (select 1) one
    left join players p on p.id = p_player
    left join clan_ranking r on r.id = p.clan;
$$;

create or replace function getClanMembers(p_clan text)
returns table (id text, name text, score integer, place integer)
language sql stable as $$
    select p.id, p.name, p.score, (row_number() over (order by p.score desc, p.name, p.id))::integer
    from players p
    where p.clan = p_clan
    order by 4;
$$;

create or replace function JoinToClan(p_player text, p_clan text)
returns text language plpgsql as $$
declare
    v_clan text;
begin
    if coalesce(p_player, '') = '' then return 'ERROR_NotAutorized'; end if;
    select p.clan into v_clan from players p where p.id = p_player for update;
    if not found then return 'ERROR_UserNotExist'; end if;
    perform 1 from clans c where c.id = p_clan for update;
    if not found then return 'ERROR_ClanNotExist'; end if;
    if v_clan is not null then return 'ERROR_UserInClan'; end if;
    if (select count(*) from players p where p.clan = p_clan) >= 50 then return 'ERROR_ClanIsFull'; end if;
    update players set clan = p_clan where id = p_player;
    return 'DONE';
end $$;

create or replace function LeaveClan(p_player text)
returns text language plpgsql as $$
declare
    v_clan text;
begin
    if coalesce(p_player, '') = '' then return 'ERROR_NotAutorized'; end if;
    select p.clan into v_clan from players p where p.id = p_player for update;
    if not found then return 'ERROR_UserNotExist'; end if;
    if v_clan is null then return 'ERROR_UserNotInClan'; end if;
    delete from clans where id = v_clan and owner = p_player;
    if not found then
        update players set clan = null where id = p_player;
    end if;
    return 'DONE';
end $$;

create or replace function kickFromClan(p_owner text, p_player text, p_clan text)
returns text language plpgsql as $$
begin
    if coalesce(p_owner, '') = '' then return 'ERROR_NotAutorized'; end if;
    perform 1 from clans c where c.id = p_clan;
    if not found then return 'ERROR_ClanNotExist'; end if;
    perform 1 from clans c where c.id = p_clan and c.owner = p_owner;
    if not found then return 'ERROR_IsNotOwner'; end if;
    if p_player is not distinct from p_owner then return 'ERROR_WrongUserId'; end if;
    update players set clan = null where id = p_player and clan = p_clan;
    if not found then return 'ERROR_WrongUserId'; end if;
    return 'DONE';
end $$;

create or replace function CreateClan(p_player text, p_name text)
returns text language plpgsql as $$
declare
    v_clan text;
    v_id text;
begin
    if coalesce(p_player, '') = '' then return 'ERROR_NotAutorized'; end if;
    select p.clan into v_clan from players p where p.id = p_player for update;
    if not found then return 'ERROR_UserNotExist'; end if;
    if v_clan is not null then return 'ERROR_UserInClan'; end if;
    begin
        insert into clans (name, owner) values (p_name, p_player) returning id into v_id;
    exception when unique_violation then
        return 'ERROR_NameExist';
    end;
    update players set clan = v_id where id = p_player;
    return 'DONE';
end $$;
