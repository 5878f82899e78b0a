/*
 * One defect entry in a bulk request: type and size ids, a comment, and lists of coordinate and
 * deleted strings.
 */
namespace melneto.Models.Request;
using System.Collections.Generic;
public class DefectList
{
      public int DefectType { get; set; }
       public int DefectSize { get; set; }
       public string Defectcomment { get; set; }
       public List<string> DefectCoordinates { get; set; }
       public List<string> Deleted { get; set; }
}
