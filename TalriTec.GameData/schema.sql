-- The game schema of the PostgreSQL store, generated from GameDataDbContext (Database.GenerateCreateScript).
DO $EF$
BEGIN
    IF NOT EXISTS(SELECT 1 FROM pg_namespace WHERE nspname = 'game') THEN
        CREATE SCHEMA game;
    END IF;
END $EF$;


CREATE TABLE game.character_cards (
    "CardId" integer NOT NULL,
    "CharId" integer NOT NULL,
    "Name" text NOT NULL,
    "Title" text NOT NULL,
    "Rarity" integer NOT NULL,
    "Aptitudes" jsonb,
    "StatBonuses" jsonb,
    "InnateSkills" integer[] NOT NULL,
    "AwakeningSkills" integer[] NOT NULL,
    "EventSkills" integer[] NOT NULL,
    "UniqueSkills" integer[] NOT NULL,
    "IsGlobal" boolean NOT NULL,
    "ReleasedAt" date,
    CONSTRAINT "PK_character_cards" PRIMARY KEY ("CardId")
);


CREATE TABLE game.characters (
    "CharId" integer NOT NULL,
    "Name" text NOT NULL,
    "ThreeSizes" jsonb,
    "RealLife" jsonb,
    "CareerGoals" jsonb NOT NULL,
    CONSTRAINT "PK_characters" PRIMARY KEY ("CharId")
);


CREATE TABLE game.events (
    "StoryId" bigint NOT NULL,
    "Name" text NOT NULL,
    "CharId" integer,
    "CardId" integer,
    "SupportId" integer,
    "ScenarioId" integer,
    "Section" integer NOT NULL,
    "Order" integer NOT NULL,
    "Conditions" jsonb NOT NULL,
    "Choices" jsonb NOT NULL,
    "EventSource" integer NOT NULL,
    CONSTRAINT "PK_events" PRIMARY KEY ("StoryId")
);


CREATE TABLE game.races (
    "Id" bigint NOT NULL,
    "Name" text,
    "Grade" bigint NOT NULL,
    "GradeLabel" text NOT NULL,
    "Ground" text NOT NULL,
    "Distance" integer NOT NULL,
    "Direction" text NOT NULL,
    "TrackName" text,
    "TrackNameShort" text NOT NULL,
    CONSTRAINT "PK_races" PRIMARY KEY ("Id")
);


CREATE TABLE game.scenarios (
    "Id" integer NOT NULL,
    "Name" text NOT NULL,
    CONSTRAINT "PK_scenarios" PRIMARY KEY ("Id")
);


CREATE TABLE game.skills (
    "Id" integer NOT NULL,
    "Name" text NOT NULL,
    "Description" text NOT NULL,
    "IconId" integer NOT NULL,
    "IconColor" text NOT NULL,
    "Rarity" integer NOT NULL,
    "Cost" integer NOT NULL,
    "Category" integer NOT NULL,
    "IsGuaranteed" boolean NOT NULL,
    "Triggers" jsonb NOT NULL,
    "Inherited" jsonb,
    "CharacterCardSources" jsonb NOT NULL,
    "SupportCardSources" jsonb NOT NULL,
    "Variants" jsonb NOT NULL,
    CONSTRAINT "PK_skills" PRIMARY KEY ("Id")
);


CREATE TABLE game.sparks (
    "GroupId" integer NOT NULL,
    "Name" text NOT NULL,
    "Description" text NOT NULL,
    "Kind" integer NOT NULL,
    "SkillId" integer,
    CONSTRAINT "PK_sparks" PRIMARY KEY ("GroupId")
);


CREATE TABLE game.support_cards (
    "SupportId" integer NOT NULL,
    "CharId" integer NOT NULL,
    "CharName" text NOT NULL,
    "Title" text NOT NULL,
    "Rarity" integer NOT NULL,
    "Type" integer NOT NULL,
    "IsGlobal" boolean NOT NULL,
    "ReleasedAt" date,
    "EventSkills" integer[] NOT NULL,
    "HintSkills" integer[] NOT NULL,
    "Effects" jsonb NOT NULL,
    "UniqueEffects" jsonb NOT NULL,
    CONSTRAINT "PK_support_cards" PRIMARY KEY ("SupportId")
);


CREATE INDEX "IX_events_EventSource" ON game.events ("EventSource");


