/*
 * Serves a POST endpoint that filters defect records by inspection date range and by optional
 * model, product, defect type, defect size and variation-family criteria, returning each match
 * with its coordinate entries. The filter and projection form one LINQ query over the injected
 * database context, which runs once when ToList is called. An empty result becomes a 404, and any
 * exception becomes a 500 carrying its message. Three private helpers look up a defect type,
 * defect size or product by id and return that id, or 0 when no row matches.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using melneto.Models;
using melneto.Models.Request;

namespace melneto.Controllers
{
    /// <summary>
    /// The action token puts the method name last in the route, so the filter endpoint is
    /// api/defect/GetByFilters.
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
                // The date range includes StartDate and excludes EndDate. A null filter switches
                // its condition off, and ProductID keeps a defect whose product id is anywhere in
                // the list. The family clause applies only when at least one of the three family
                // ids is set, and then a defect passes if its product has a value in any one of
                // those families, not all of them.
                var defects = _context.Defects
                    .Where(defect => defect.DInspectionDate >= defectFilters.StartDate && defect.DInspectionDate < defectFilters.EndDate &&
                    
                    (defectFilters.ModelID == null || defect.DP.PMpId == defectFilters.ModelID ) &&
                    (defectFilters.ProductID == null || defectFilters.ProductID.Any(PID => PID == defect.DP.PId)) &&
                    (defectFilters.TypeDefectID == null || defect.DDt.DtId == defectFilters.TypeDefectID) &&
                    (defectFilters.SizeDefectID == null || defect.DDs.DsId == defectFilters.SizeDefectID) &&
                    
                    (defectFilters.VariableFamiliyID1 == null && defectFilters.VariableFamiliyID2 == null && defectFilters.VariableFamiliyID3 == null ||
                        defect.DP.ProductsVariationFamiliesValues.Any(familyGroup => familyGroup.PvfvVfv.VfvVf != null && familyGroup.PvfvVfv.VfvVf.VfId == defectFilters.VariableFamiliyID1 ) ||
                        defect.DP.ProductsVariationFamiliesValues.Any(familyGroup => familyGroup.PvfvVfv.VfvVf != null && familyGroup.PvfvVfv.VfvVf.VfId == defectFilters.VariableFamiliyID2 ) ||
                        defect.DP.ProductsVariationFamiliesValues.Any(familyGroup => familyGroup.PvfvVfv.VfvVf != null && familyGroup.PvfvVfv.VfvVf.VfId == defectFilters.VariableFamiliyID3 )) );

                // Each defect is projected with its scalar ids and a nested list of coordinate
                // type and value pairs.
                var defectsWithCoordinates = defects.Select(defect => new
                {
                    defect.DId,
                    defect.DInspectionDate,
                    defect.DComment,
                    defect.DDtId,
                    defect.DDsId,
                    defect.DUId,
                    defect.DPId,
                    DefectCoordinates = defect.DefectsCoordinates.Select(coordinates => new
                        {
                            coordinates.DcType,
                            coordinates.DcCoordinates

                        })
                    
                })
                .ToList();
                
                // A search that matches nothing returns 404 with a message, not 200 with an empty
                // list.
                if(defectsWithCoordinates.Count == 0)
                {
                    return NotFound("No matching defects has been found");
                }

                return StatusCode(200, new { Result = defectsWithCoordinates });
            }
            catch (Exception ex)
            {
                // Every exception is caught here, and only its message is sent to the client under
                // Error.
                return StatusCode(500, new { Error = ex.Message});
            }
        }
        /// <summary>
        /// The id returned equals the id passed in when the type exists, so the result tells only
        /// whether it exists, with 0 meaning no match.
        /// </summary>
        private long GetDefectTypeId( int defectType){
            var type = _context.DefectsTypes.FirstOrDefault(dt => dt.DtId == defectType);
            if (type == null)
            {
                return 0;
            }
            
            

            return type.DtId;

        }

        /// <summary>
        /// Works like the type lookup above: the matching size id, or 0 when no size has that id.
        /// </summary>
        private long GetDefectSizeId( int defectSize){
            var size = _context.DefectsSizes.FirstOrDefault(ds => ds.DsId == defectSize);
            if (size == null)
            {
                return 0;
            }
            
            

            return size.DsId;

        }
        /// <summary>
        /// Returns the product id when a product has it, otherwise 0.
        /// </summary>
        private long GetDefectProductId( int productId){
            var product = _context.Products.FirstOrDefault(p => p.PId == productId);
            if (product == null)
            {
                return 0;
            }

            return product.PId;

        }

    }
}
