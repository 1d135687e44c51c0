/*
 * Maps the charging-log entity classes onto SQLite tables, with names, text lengths, required
 * fields, unique and lookup indexes, delete rules between vehicles, locations, tariffs and
 * charges, and four seeded charger types. Contexts come from one of two factories: one takes a
 * file path and the other takes a connection the caller already holds.
 */
using RenveDex.Core.Modelle;
using Microsoft.EntityFrameworkCore;

namespace RenveDex.Core.Daten;

public class ChargeLogDbContext : DbContext
{
    public ChargeLogDbContext(DbContextOptions<ChargeLogDbContext> options)
        : base(options) { }

    public DbSet<Fahrzeug> Fahrzeuge => Set<Fahrzeug>();
    public DbSet<LadeTyp> LadeTypen => Set<LadeTyp>();
    public DbSet<LadeOrt> LadeOrte => Set<LadeOrt>();
    public DbSet<EnergieTarif> EnergieTarife => Set<EnergieTarif>();
    public DbSet<LadeVorgang> LadeVorgaenge => Set<LadeVorgang>();
    public DbSet<Einstellung> Einstellungen => Set<Einstellung>();

    /// <summary>
    /// Each call builds fresh options and a new context that opens its own connection to the file.
    /// The caller disposes it, as Initialisieren does with using.
    /// </summary>
    public static ChargeLogDbContext FuerDatei(string dateiPfad)
    {
        var optionen = new DbContextOptionsBuilder<ChargeLogDbContext>()
            .UseSqlite($"Data Source={dateiPfad}")
            .Options;
        return new ChargeLogDbContext(optionen);
    }

    /// <summary>
    /// Uses the given connection instead of opening one, so several contexts can share it. An
    /// example is one open in-memory SQLite database, which exists only while a connection to it
    /// stays open.
    /// </summary>
    public static ChargeLogDbContext FuerVerbindung(System.Data.Common.DbConnection verbindung)
    {
        var optionen = new DbContextOptionsBuilder<ChargeLogDbContext>()
            .UseSqlite(verbindung)
            .Options;
        return new ChargeLogDbContext(optionen);
    }

    protected override void OnModelCreating(ModelBuilder mb)
    {
        mb.Entity<Fahrzeug>(e =>
        {
            e.ToTable("fahrzeuge");
            e.Property(x => x.Kennzeichen).HasMaxLength(12).IsRequired();
            e.Property(x => x.Marke).HasMaxLength(50).IsRequired();
            e.Property(x => x.Modell).HasMaxLength(50).IsRequired();
            e.Property(x => x.Farbe).HasMaxLength(30);
            e.Property(x => x.Vin).HasMaxLength(17);
            // No two vehicles may share a plate, and a VIN may be given at most once, while SQLite
            // still lets several rows leave Vin NULL.
            e.HasIndex(x => x.Kennzeichen).IsUnique();
            e.HasIndex(x => x.Vin).IsUnique();
            // Anzeigename gets no column, so it is never stored or usable in SQL queries.
            e.Ignore(x => x.Anzeigename);
        });

        mb.Entity<LadeTyp>(e =>
        {
            e.ToTable("lade_typen");
            e.Property(x => x.Kuerzel).HasMaxLength(10).IsRequired();
            e.Property(x => x.Bezeichnung).HasMaxLength(80).IsRequired();
            // Stored as the member name, AC or DC, which fits the two-character limit.
            e.Property(x => x.Stromtyp)
                .HasConversion<string>().HasMaxLength(2);
            e.HasIndex(x => x.Kuerzel).IsUnique();

            // These seed rows have fixed Ids 1 to 4. EnsureCreated inserts them into a new file,
            // and charges can reference these Ids.
            e.HasData(
                new LadeTyp
                {
                    Id = 1, Kuerzel = "WB", Bezeichnung = "Wallbox zuhause",
                    MaxLeistungKw = 11.0m, Stromtyp = Stromtyp.AC
                },
                new LadeTyp
                {
                    Id = 2, Kuerzel = "AC", Bezeichnung = "Öffentlich Wechselstrom",
                    MaxLeistungKw = 22.0m, Stromtyp = Stromtyp.AC
                },
                new LadeTyp
                {
                    Id = 3, Kuerzel = "DC", Bezeichnung = "DC-Schnelllader",
                    MaxLeistungKw = 100.0m, Stromtyp = Stromtyp.DC
                },
                new LadeTyp
                {
                    Id = 4, Kuerzel = "SC", Bezeichnung = "Supercharger",
                    MaxLeistungKw = 150.0m, Stromtyp = Stromtyp.DC
                }
            );
        });

        mb.Entity<LadeOrt>(e =>
        {
            e.ToTable("lade_orte");
            e.Property(x => x.Bezeichnung).HasMaxLength(100).IsRequired();
            e.Property(x => x.Adresse).HasMaxLength(150);
            e.Property(x => x.Plz).HasMaxLength(10);
            e.Property(x => x.Ort).HasMaxLength(80);
            e.Property(x => x.Betreiber).HasMaxLength(80);
            e.Property(x => x.TarifInfo).HasMaxLength(200);
            // Stored by name, and the longest member, Oeffentlich, has 11 characters, within the
            // 12 allowed.
            e.Property(x => x.OrtTyp).HasConversion<string>().HasMaxLength(12);
        });

        mb.Entity<EnergieTarif>(e =>
        {
            e.ToTable("energie_tarife");
            e.Property(x => x.Beschreibung).HasMaxLength(100);
            // Deleting a location also deletes its tariffs.
            e.HasOne(x => x.LadeOrt)
                .WithMany((LadeOrt o) => o.Tarife)
                .HasForeignKey(x => x.LadeOrtId)
                .OnDelete(DeleteBehavior.Cascade);
        });

        mb.Entity<LadeVorgang>(e =>
        {
            e.ToTable("lade_vorgaenge");
            // Restrict means a vehicle that still has charges cannot be deleted until its charges
            // are removed.
            e.HasOne(x => x.Fahrzeug)
                .WithMany((Fahrzeug f) => f.LadeVorgaenge)
                .HasForeignKey(x => x.FahrzeugId)
                .OnDelete(DeleteBehavior.Restrict);
            // SetNull means deleting a charger type or location keeps the charge and clears the
            // reference, so LadeTypId and LadeOrtId must be nullable.
            e.HasOne(x => x.LadeTyp)
                .WithMany()
                .HasForeignKey(x => x.LadeTypId)
                .OnDelete(DeleteBehavior.SetNull);
            e.HasOne(x => x.LadeOrt)
                .WithMany()
                .HasForeignKey(x => x.LadeOrtId)
                .OnDelete(DeleteBehavior.SetNull);
            // The date index serves lists across all vehicles. The FahrzeugId and Datum pair
            // serves one vehicle's charges in date order.
            e.HasIndex(x => x.Datum);
            e.HasIndex(x => new { x.FahrzeugId, x.Datum });
        });

        mb.Entity<Einstellung>(e =>
        {
            e.ToTable("einstellungen");
            // Settings are keyed by their name string, so each key can exist only once.
            e.HasKey(x => x.Schluessel);
            e.Property(x => x.Schluessel).HasMaxLength(50);
            e.Property(x => x.Wert).HasMaxLength(500);
        });
    }
}
