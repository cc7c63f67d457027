using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalriTec.Common.Models;

namespace TalriTec.GameData;

/// <summary>
/// EF Core context over the PostgreSQL game-data store.
///
/// Eight tables, one per game-data kind, all under the "game" schema. Each entity is keyed by its
/// natural game id (CharId, CardId, SupportId, GroupId…), and the database never generates those keys.
/// </summary>
public class GameDataDbContext(DbContextOptions<GameDataDbContext> options)
    : DbContext(options)
{
    public DbSet<UmaCharacter> Characters => Set<UmaCharacter>();
    public DbSet<UmaCharacterCard> CharacterCards => Set<UmaCharacterCard>();
    public DbSet<UmaSupportCard> SupportCards => Set<UmaSupportCard>();
    public DbSet<UmaSkill> Skills => Set<UmaSkill>();
    public DbSet<UmaRace> Races => Set<UmaRace>();
    public DbSet<UmaScenario> Scenarios => Set<UmaScenario>();
    public DbSet<UmaCareerEvent> Events => Set<UmaCareerEvent>();
    public DbSet<UmaSpark> Sparks => Set<UmaSpark>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // The default schema also covers anything mapped without an explicit schema, matching the
        // migrations history table configured in GameDataDbContextOptions.
        modelBuilder.HasDefaultSchema("game");

        // Every catalogue is keyed by its natural id, which comes from the game itself.
        //
        // Only the nested values are stored as jsonb, and each of them round-trips through its
        // own JSON shape.
        EntityTypeBuilder<UmaCharacter> character = Keyed<UmaCharacter>(modelBuilder, "characters", "CharId");
        AsJson(character, row => row.ThreeSizes);
        AsJson(character, row => row.RealLife);
        AsJson(character, row => row.CareerGoals);

        EntityTypeBuilder<UmaCharacterCard> characterCard = Keyed<UmaCharacterCard>(modelBuilder, "character_cards", "CardId");
        AsJson(characterCard, row => row.Aptitudes);
        AsJson(characterCard, row => row.StatBonuses);

        EntityTypeBuilder<UmaSupportCard> supportCard = Keyed<UmaSupportCard>(modelBuilder, "support_cards", "SupportId");
        AsJson(supportCard, row => row.Effects);
        AsJson(supportCard, row => row.UniqueEffects);

        EntityTypeBuilder<UmaSkill> skill = Keyed<UmaSkill>(modelBuilder, "skills", "Id");
        AsJson(skill, row => row.Triggers);
        AsJson(skill, row => row.Inherited);
        AsJson(skill, row => row.CharacterCardSources);
        AsJson(skill, row => row.SupportCardSources);
        AsJson(skill, row => row.Variants);

        Keyed<UmaRace>(modelBuilder, "races", "Id");
        Keyed<UmaScenario>(modelBuilder, "scenarios", "Id");

        Keyed<UmaSpark>(modelBuilder, "sparks", "GroupId");

        // Career events are indexed by their EventSource; their conditions and choices are jsonb.
        EntityTypeBuilder<UmaCareerEvent> careerEvent = Keyed<UmaCareerEvent>(modelBuilder, "events", "StoryId");
        // EventSource is mapped as a shadow property by name, so it has a column and an index but
        // no CLR member on the entity; queries must reach it through EF.Property.
        careerEvent.Property<EventSource>("EventSource");
        careerEvent.HasIndex("EventSource");
        AsJson(careerEvent, row => row.Conditions);
        AsJson(careerEvent, row => row.Choices);
    }

    /// <summary>
    /// Every table goes through here, so no key is ever database-generated. Inserting a row whose
    /// id already exists fails instead of getting a new id.
    /// </summary>
    private static EntityTypeBuilder<TEntity> Keyed<TEntity>(ModelBuilder builder, string tableName, string naturalKey) where TEntity : class
    {
        EntityTypeBuilder<TEntity> entity = builder.Entity<TEntity>();
        entity.ToTable(tableName);
        entity.HasKey(naturalKey);
        // Without this EF Core may treat a zero or default integer key as "not yet assigned" and
        // expect the database to generate one.
        entity.Property(naturalKey).ValueGeneratedNever();

        return entity;
    }

    /// <summary>
    /// Stores a nested model as jsonb by converting it to its own JSON shape.
    ///
    /// The comparer is load-bearing. Without one, EF Core compares such values by reference, so
    /// mutating a nested list would never mark its entity dirty and the change would never be
    /// saved. Comparing the serialized form detects the change instead.
    /// </summary>
    private static void AsJson<TEntity, TProperty>(EntityTypeBuilder<TEntity> entity, Expression<Func<TEntity, TProperty?>> property) where TEntity : class
    {
        // The converter and comparer must be set together. A converter alone would store jsonb
        // correctly but still track mutations by reference.
        entity.Property(property).HasConversion(JsonValueConverter<TProperty?>.Instance, JsonValueComparer<TProperty?>.Instance).HasColumnType("jsonb");
    }
}
