/*
 * Bulk defect input: DefectList entries for one product id and one user id.
 */
namespace melneto.Models.Request;
using System.Collections.Generic;
public class DynamicDefectRequest
{
       public List<DefectList> newDefectLists { get; set; }
       public int productId { get; set; }
       public int userId { get; set; }
}
