using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using melneto.Models;
using melneto.Models.Request;

namespace melneto.Controllers
{
    /// <summary>
    /// The [action] token makes this endpoint's path api/defect/GetByFilters.
    /// </summary>
    [Route("api/defect/[action]")]
    [ApiController]
    public class DefectsController : ControllerBase
    {
        private readonly VELRANOContext _context;

        public DefectsController(VELRANOContext context)
        {
            _context = context;
        }

    

        [HttpPost]
        public IActionResult GetByFilters([FromBody] SearchFilterRequest defectFilters)
        {
            try
            {
                // Each null filter drops its criterion. Dates are half-open: StartDate is included
                // and EndDate is excluded. A product matches if any listed ID equals the defect's
                // product. The three family IDs combine with OR, unlike the other filters: a
                // defect matches when its product has any value whose family equals any given ID.
                var defects = _context.Defects
                    .Where(defectCoord => defectCoord.DInspectionDate >= defectFilters.StartDate && defectCoord.DInspectionDate < defectFilters.EndDate &&
                    
                    (defectFilters.ModelID == null || defectCoord.DP.PMpId == defectFilters.ModelID ) &&
                    (defectFilters.ProductID == null || defectFilters.ProductID.Any(PID => PID == defectCoord.DP.PId)) &&
                    (defectFilters.TypeDefectID == null || defectCoord.DDt.DtId == defectFilters.TypeDefectID) &&
                    (defectFilters.SizeDefectID == null || defectCoord.DDs.DsId == defectFilters.SizeDefectID) &&
                    
                    (defectFilters.VariableFamiliyID1 == null && defectFilters.VariableFamiliyID2 == null && defectFilters.VariableFamiliyID3 == null ||
                        defectCoord.DP.ProductsVariationFamiliesValues.Any(familyGroup => familyGroup.PvfvVfv.VfvVf != null && familyGroup.PvfvVfv.VfvVf.VfId == defectFilters.VariableFamiliyID1 ) ||
                        defectCoord.DP.ProductsVariationFamiliesValues.Any(familyGroup => familyGroup.PvfvVfv.VfvVf != null && familyGroup.PvfvVfv.VfvVf.VfId == defectFilters.VariableFamiliyID2 ) ||
                        defectCoord.DP.ProductsVariationFamiliesValues.Any(familyGroup => familyGroup.PvfvVfv.VfvVf != null && familyGroup.PvfvVfv.VfvVf.VfId == defectFilters.VariableFamiliyID3 )) );

                // The query runs only at ToList, so the filtering and this projection with its
                // nested coordinates are translated together.
                var defectsWithCoordinates = defects.Select(filteredDefects => new
                {
                    filteredDefects.DId,
                    filteredDefects.DInspectionDate,
                    filteredDefects.DComment,
                    filteredDefects.DDtId,
                    filteredDefects.DDsId,
                    filteredDefects.DUId,
                    filteredDefects.DPId,
                    DefectCoordinates = filteredDefects.DefectsCoordinates.Select(coordinates => new
                        {
                            coordinates.DcType,
                            coordinates.DcCoordinates

                        })
                    
                })
                .ToList();
                
                // An empty result answers 404 rather than 200 with an empty list.
                if(defectsWithCoordinates.Count == 0)
                {
                    return NotFound("No matching defects has been found");
                }

                return StatusCode(200, new { Result = defectsWithCoordinates.ToList() });
            }
            catch (Exception ex)
            {
                // Any failure, including database errors, becomes a 500 that carries only the
                // exception message.
                return StatusCode(500, new { Error = ex.Message});
            }
        }
        /// <summary>
        /// Returns the given ID when that type exists, otherwise 0. The size and product lookups
        /// below follow the same pattern.
        /// </summary>
        private long GetDefectTypeId( int defectType){
            var defect = _context.DefectsTypes.FirstOrDefault(dt => dt.DtId == defectType);
            if (defect == null)
            {
                return 0;
            }
            
            

            return defect.DtId;

        }

        private long GetDefectSizeId( int defectSize){
            var defect = _context.DefectsSizes.FirstOrDefault(ds => ds.DsId == defectSize);
            if (defect == null)
            {
                return 0;
            }
            
            

            return defect.DsId;

        }
        private long GetDefectProductId( int productId){
            var defect = _context.Products.FirstOrDefault(p => p.PId == productId);
            if (defect == null)
            {
                return 0;
            }

            return defect.PId;

        }

    }
}
