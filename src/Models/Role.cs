/*
 * Named role with the users assigned to it through URId.
 */
using System.Collections.Generic;

namespace melneto.Models;

public partial class Role
{
    public long RId { get; set; }

    public string RName { get; set; } = null!;

    public virtual ICollection<User> Users { get; } = new List<User>();
}
