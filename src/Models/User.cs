/*
 * Account row with email, name, an optional BCrypt password hash, an activation byte, salt bytes,
 * an optional token string with expiry text, and a role id.
 */
using System.Collections.Generic;

namespace melneto.Models;

public partial class User
{
    public long UId { get; set; }

    public string UEmail { get; set; } = null!;

    public string UName { get; set; } = null!;

    public string? UPassword { get; set; }

    /// <summary>
    /// Register sets this to 0, and Login refuses any account whose value is 0.
    /// </summary>
    public byte UActive { get; set; }

    public byte[] USalt { get; set; } = null!;

    public string? UToken { get; set; }

    public string UTokenExpirationDate { get; set; } = null!;

    public long URId { get; set; }

    public virtual ICollection<Defect> Defects { get; } = new List<Defect>();

    public virtual ICollection<Model> Models { get; } = new List<Model>();

    public virtual Role UR { get; set; } = null!;
}
