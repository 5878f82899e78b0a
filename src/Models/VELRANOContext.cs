/*
 * Maps the application's entity classes onto an existing SQL Server schema through Entity
 * Framework Core, and gives query and save access to them through one DbSet per entity.
 * OnModelCreating does all of the mapping. It ties each class to its snake_case table, key, column
 * names, string storage, indexes and foreign-key relationships. Most relationships use
 * ClientSetNull deletes and explicit constraint names, and the rest fall back to EF Core
 * conventions. One keyless type, Multivari, reads from a database view instead of a table, so it
 * can be queried but never saved.
 */
using Microsoft.EntityFrameworkCore;

namespace melneto.Models;

public class VELRANOContext : DbContext
{
    /// <summary>
    /// Takes no options from the caller, so the database provider and connection must be configured
    /// some other way before the context can run a query.
    /// </summary>
    public VELRANOContext()
    {
    }

    /// <summary>
    /// Used when the options, provider and connection string included, are built outside the
    /// context and passed in, as dependency injection registration does.
    /// </summary>
    public VELRANOContext(DbContextOptions<VELRANOContext> options)
        : base(options)
    {
    }

    /// <summary>
    /// The sets are virtual so that a subclass or test double can override them without a database.
    /// </summary>
    public virtual DbSet<Defect> Defects { get; set; }

    public virtual DbSet<DefectsCoordinate> DefectsCoordinates { get; set; }

    public virtual DbSet<DefectsSize> DefectsSizes { get; set; }

    public virtual DbSet<DefectsType> DefectsTypes { get; set; }

    public virtual DbSet<Model> Models { get; set; }

    public virtual DbSet<ModelsDefectsType> ModelsDefectsTypes { get; set; }

    public virtual DbSet<ModelsVariationFamily> ModelsVariationFamilies { get; set; }

    public virtual DbSet<Product> Products { get; set; }

    public virtual DbSet<ProductsVariationFamiliesValue> ProductsVariationFamiliesValues { get; set; }

    public virtual DbSet<Role> Roles { get; set; }

    public virtual DbSet<User> Users { get; set; }

    public virtual DbSet<VariationFamiliesValue> VariationFamiliesValues { get; set; }

    public virtual DbSet<VariationFamily> VariationFamilies { get; set; }

    /// <summary>
    /// Rows come from the view mapped below, not from a table; EF Core never tracks them, so adding
    /// or changing these objects cannot be saved.
    /// </summary>
    public virtual DbSet<Multivari> Multivari { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // A SQL Server collation that is case-insensitive and accent-sensitive, so string
        // comparisons in queries ignore case, for example "ABC" equals "abc", unless a query picks
        // a different collation.
        modelBuilder.UseCollation("SQL_Latin1_General_CP1_CI_AS");

        modelBuilder.Entity<Defect>(entity =>
        {
            entity.HasKey(e => e.DId);
            entity.ToTable("defects");

            // Index names are given explicitly so that generated migrations match the index names
            // already in the database.
            entity.HasIndex(e => e.DDsId, "IX_defects_D_DS_id");

            entity.HasIndex(e => e.DDtId, "IX_defects_D_DT_id");

            entity.HasIndex(e => e.DPId, "IX_defects_D_P_id");

            entity.HasIndex(e => e.DUId, "IX_defects_D_U_id");

            entity.Property(e => e.DId).HasColumnName("D_id");
            // IsUnicode(false) stores the text as varchar instead of nvarchar, so characters
            // outside the column's code page are not kept faithfully.
            entity.Property(e => e.DComment)
                .IsUnicode(false)
                .HasColumnName("D_comment");
            entity.Property(e => e.DDsId).HasColumnName("D_DS_id");
            entity.Property(e => e.DDtId).HasColumnName("D_DT_id");
            // SQL Server datetime accepts no date before 1753 and rounds to about 3 ms, so a
            // DateTime saved here can read back slightly different.
            entity.Property(e => e.DInspectionDate)
                .HasColumnType("datetime")
                .HasColumnName("D_inspection_date");
            entity.Property(e => e.DPId).HasColumnName("D_P_id");
            entity.Property(e => e.DUId).HasColumnName("D_U_id");

            // No delete behavior or constraint name is set for these two relationships, so EF Core
            // conventions apply: cascade if the foreign key is non-nullable, ClientSetNull if it
            // is nullable.
            entity.HasOne(d => d.DDs).WithMany(p => p.Defects)
                .HasForeignKey(d => d.DDsId);

            entity.HasOne(d => d.DDt).WithMany(p => p.Defects)
                .HasForeignKey(d => d.DDtId);

            // ClientSetNull nulls the foreign key only on dependents loaded in the context when
            // the product is deleted. The database does no cascade, so a delete with unloaded
            // defects still pointing at the product fails on the constraint.
            entity.HasOne(d => d.DP).WithMany(p => p.Defects)
                .HasForeignKey(d => d.DPId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_defects_products");

            entity.HasOne(d => d.DU).WithMany(p => p.Defects)
                .HasForeignKey(d => d.DUId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_defects_users");
        });

        // HasNoKey lets the view map without a primary key. Without column mappings, the Multivari
        // property names must match the view's column names by convention.
        modelBuilder.Entity<Multivari>(entity =>
            {
                entity
                .ToView("vw_SerialDefectCounts")
                .HasNoKey();
            });

        // The base call sits between configurations, and the entity mappings after it still apply
        // to the same builder.
        base.OnModelCreating(modelBuilder);

        modelBuilder.Entity<DefectsCoordinate>(entity =>
        {
            entity.HasKey(e => e.DcId);
            entity.ToTable("defects_coordinates");

            entity.HasIndex(e => e.DcDId, "IX_defects_coordinates_DC_D_id");

            entity.Property(e => e.DcId).HasColumnName("DC_id");
            entity.Property(e => e.DcCoordinates)
                .HasColumnName("DC_coordinates");
            entity.Property(e => e.DcDId).HasColumnName("DC_D_id");
            entity.Property(e => e.DcType)
                .HasColumnName("DC_type");

            // This relationship also keeps the default delete behavior, so it depends on whether
            // DcDId is nullable in the same way as the defect size and type links.
            entity.HasOne(d => d.DcD).WithMany(p => p.DefectsCoordinates)
                .HasForeignKey(d => d.DcDId)
                .HasConstraintName("FK_defects_coordinates_defects");
        });

        modelBuilder.Entity<DefectsSize>(entity =>
        {
            entity.HasKey(e => e.DsId);
            entity.ToTable("defects_sizes");

            entity.Property(e => e.DsId).HasColumnName("DS_id");
            // HasMaxLength(50) together with IsUnicode(false) gives a varchar(50) column, and
            // longer names are rejected by the database when saved.
            entity.Property(e => e.DsName)
                .HasMaxLength(50)
                .IsUnicode(false)
                .HasColumnName("DS_name");
            entity.Property(e => e.DsPx).HasColumnName("DS_px");
        });

        modelBuilder.Entity<DefectsType>(entity =>
        {
            entity.HasKey(e => e.DtId);
            entity.ToTable("defects_types");

            entity.Property(e => e.DtId).HasColumnName("DT_id");
            entity.Property(e => e.DtA).HasColumnName("DT_A");
            entity.Property(e => e.DtB).HasColumnName("DT_B");
            entity.Property(e => e.DtG).HasColumnName("DT_G");
            entity.Property(e => e.DtName)
                .HasMaxLength(50)
                .IsUnicode(false)
                .HasColumnName("DT_name");
            entity.Property(e => e.DtR).HasColumnName("DT_R");
        });

        // A model owns products, defect-type links and variation-family links, each pointing back
        // to it through an MP_id foreign key.
        modelBuilder.Entity<Model>(entity =>
        {
            entity.HasKey(e => e.MpId);
            entity.ToTable("models");

            entity.HasIndex(e => e.MpUId, "IX_models_MP_U_id");

            entity.Property(e => e.MpId).HasColumnName("MP_id");
            entity.Property(e => e.MpImage).HasColumnName("MP_image");
            entity.Property(e => e.MpName)
                .IsUnicode(false)
                .HasColumnName("MP_name");
            entity.Property(e => e.MpUId).HasColumnName("MP_U_id");

            // The constraint name is used as written, and it must match the constraint in the
            // database for a migration to alter or drop it.
            entity.HasOne(d => d.MpU).WithMany(p => p.Models)
                .HasForeignKey(d => d.MpUId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_processes_steps_users");
        });

        // Each row links one model to one defect type. With a surrogate key and no unique index
        // here, the mapping allows the same pair more than once.
        modelBuilder.Entity<ModelsDefectsType>(entity =>
        {
            entity.HasKey(e => e.MdtId);
            entity.ToTable("models_defects_types");

            entity.Property(e => e.MdtId).HasColumnName("MDT_id");
            entity.Property(e => e.MdtDtId).HasColumnName("MDT_DT_id");
            entity.Property(e => e.MdtMpId).HasColumnName("MDT_MP_id");

            entity.HasOne(d => d.MdtDt).WithMany(p => p.ModelsDefectsTypes)
                .HasForeignKey(d => d.MdtDtId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_models_defects_types_defects_types");

            entity.HasOne(d => d.MdtMp).WithMany(p => p.ModelsDefectsTypes)
                .HasForeignKey(d => d.MdtMpId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_models_defects_types_models");
        });

        // Links models to variation families in the same way, with a surrogate key and
        // ClientSetNull on both sides.
        modelBuilder.Entity<ModelsVariationFamily>(entity =>
        {
            entity.HasKey(e => e.MvfId);
            entity.ToTable("models_variation_families");

            entity.Property(e => e.MvfId).HasColumnName("MVF_id");
            entity.Property(e => e.MvfMpId).HasColumnName("MVF_MP_id");
            entity.Property(e => e.MvfVfId).HasColumnName("MVF_VF_id");

            entity.HasOne(d => d.MvfMp).WithMany(p => p.ModelsVariationFamilies)
                .HasForeignKey(d => d.MvfMpId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_models_variation_families_models");

            entity.HasOne(d => d.MvfVf).WithMany(p => p.ModelsVariationFamilies)
                .HasForeignKey(d => d.MvfVfId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_models_variation_families_variation_families");
        });

        modelBuilder.Entity<Product>(entity =>
        {
            entity.HasKey(e => e.PId);
            entity.ToTable("products");

            // The index on the model foreign key supports loading a model's products, and that
            // load is needed before deleting a model because of the ClientSetNull rule.
            entity.HasIndex(e => e.PMpId, "IX_products_P_MP_id");

            entity.Property(e => e.PId).HasColumnName("P_id");
            entity.Property(e => e.PCreationDate)
                .HasColumnType("datetime")
                .HasColumnName("P_creation_date");
            entity.Property(e => e.PMpId).HasColumnName("P_MP_id");
            entity.Property(e => e.PSerialNumber)
                .IsUnicode(false)
                .HasColumnName("P_serial_number");

            entity.HasOne(d => d.PMp).WithMany(p => p.Products)
                .HasForeignKey(d => d.PMpId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_products_processes_steps");
        });

        // Records which variation value each product has. Both foreign keys use ClientSetNull, so
        // the links must be loaded or removed before deleting a product or a value.
        modelBuilder.Entity<ProductsVariationFamiliesValue>(entity =>
        {
            entity.HasKey(e => e.PvfvId);
            entity.ToTable("products_variation_families_values");

            entity.HasIndex(e => e.PvfvVfvId, "IX_products_variation_families_values_PVFV_VFV_id");

            entity.Property(e => e.PvfvId).HasColumnName("PVFV_id");
            entity.Property(e => e.PvfvPId).HasColumnName("PVFV_P_id");
            entity.Property(e => e.PvfvVfvId).HasColumnName("PVFV_VFV_id");

            entity.HasOne(d => d.PvfvP).WithMany(p => p.ProductsVariationFamiliesValues)
                .HasForeignKey(d => d.PvfvPId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_products_variation_families_values_products");

            entity.HasOne(d => d.PvfvVfv).WithMany(p => p.ProductsVariationFamiliesValues)
                .HasForeignKey(d => d.PvfvVfvId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_products_variation_families_values_variation_families_values");
        });

        modelBuilder.Entity<Role>(entity =>
        {
            entity.HasKey(e => e.RId);
            entity.ToTable("roles");

            entity.Property(e => e.RId).HasColumnName("R_id");
            entity.Property(e => e.RName)
                .HasMaxLength(50)
                .IsUnicode(false)
                .HasColumnName("R_name");
        });

        // The user mapping stores password, salt and token as ordinary columns; no hashing or
        // conversion happens in this mapping, so whatever the properties hold is written directly.
        modelBuilder.Entity<User>(entity =>
        {
            entity.HasKey(e => e.UId);
            entity.ToTable("users");

            entity.HasIndex(e => e.URId, "IX_users_U_R_id");

            entity.Property(e => e.UId).HasColumnName("U_id");
            entity.Property(e => e.UActive).HasColumnName("U_active");
            entity.Property(e => e.UEmail)
                .IsUnicode(false)
                .HasColumnName("U_email");
            entity.Property(e => e.UName)
                .IsUnicode(false)
                .HasColumnName("U_name");
            entity.Property(e => e.UPassword)
                .IsUnicode(false)
                .HasColumnName("U_password");
            entity.Property(e => e.URId).HasColumnName("U_R_id");
            entity.Property(e => e.USalt).HasColumnName("U_salt");
            entity.Property(e => e.UToken)
                .IsUnicode(false)
                .HasColumnName("U_token");
            entity.Property(e => e.UTokenExpirationDate)
                .IsUnicode(false)
                .HasColumnName("U_token_expiration_date");

            // Deleting a role that still has unloaded users fails on FK_users_roles, because
            // ClientSetNull sends no cascade to the database.
            entity.HasOne(d => d.UR).WithMany(p => p.Users)
                .HasForeignKey(d => d.URId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_users_roles");
        });

        modelBuilder.Entity<VariationFamiliesValue>(entity =>
        {
            entity.HasKey(e => e.VfvId);
            entity.ToTable("variation_families_values");

            entity.HasIndex(e => e.VfvVfId, "IX_variation_families_values_VFV_VF_id");

            entity.Property(e => e.VfvId).HasColumnName("VFV_id");
            entity.Property(e => e.VfvValue)
                .IsUnicode(false)
                .HasColumnName("VFV_value");
            entity.Property(e => e.VfvVfId).HasColumnName("VFV_VF_id");

            // The default delete behavior applies here too, so whether removing a family removes
            // its values depends on whether VfvVfId is nullable.
            entity.HasOne(d => d.VfvVf).WithMany(p => p.VariationFamiliesValues)
                .HasForeignKey(d => d.VfvVfId)
                .HasConstraintName("FK_variation_families_values_variation_families");
        });

        modelBuilder.Entity<VariationFamily>(entity =>
        {
            entity.HasKey(e => e.VfId);
            entity.ToTable("variation_families");

            entity.Property(e => e.VfId).HasColumnName("VF_id");
            entity.Property(e => e.VfName)
                .IsUnicode(false)
                .HasColumnName("VF_name");
            // VF_type is limited to 50 non-Unicode characters, while VF_name has no set length.
            entity.Property(e => e.VfType)
                .HasMaxLength(50)
                .IsUnicode(false)
                .HasColumnName("VF_type");
        });

    }
}
