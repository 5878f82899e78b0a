/*
 * Exposes HTTP endpoints that list, create and remove link rows between models and variation
 * families, and every request answers with the whole link list. Each action builds the same two
 * inner joins: link to model by MvfMpId, then to variation family by MvfVfId. The response pairs
 * each link with MpName and VfName and leaves out links whose model or family row is missing. add
 * and delete change the table first and then run that query, so their response already shows the
 * change. Errors while building the list become 500 with the exception message.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using melneto.Models;
using melneto.Models.Request;

namespace melneto.Controllers
{
    /// <summary>
    /// [action] puts the method name in the path, so the endpoints are get, add and delete under
    /// this prefix, and delete also takes the id as a further segment.
    /// </summary>
    [Route("api/model-variationfamilies/[action]")]
    [ApiController]
    public class ModelsVariationFamiliesController : Controller
    {
        /// <summary>
        /// Database context supplied through the constructor; every action reads and writes through
        /// it.
        /// </summary>
        private readonly VELRANOContext _context;

        public ModelsVariationFamiliesController(VELRANOContext context)
        {
            _context = context;
        }

        // GET: /<ModelsVariationFamiliesController>
        [HttpGet]
        public IActionResult get()
        {
            try {
                // Inner joins, so a link with no matching model or variation family is not in the
                // result. Each item carries the link entity itself plus MpName and VfName, and
                // ToList runs the query here so that a failure lands in the catch below.
                var data = _context.ModelsVariationFamilies
                    .Join(_context.Models, 
                        models_variation_families => models_variation_families.MvfMpId,
                        Models => Models.MpId,
                        (models_variation_families, Models) => new {models_variation_families, Models})
                    .Join(_context.VariationFamilies,
                        h => h.models_variation_families.MvfVfId,
                        variation_families => variation_families.VfId,
                        (h, variation_families) => new { 
                            h.models_variation_families,
                            h.Models.MpName,
                            variation_families.VfName })
                    .ToList();
                    
                return StatusCode(
                    200,
                    new {
                        data = data
                    });
            }
            catch (Exception e)
            {
                return StatusCode(
                    500,
                    new { message = e.Message }
                );
            }   
        }

        // POST <ModelsVariationFamiliesController>
        [HttpPost]
        public IActionResult add([FromBody] ModelVariationFamiliesRequest modelo)
        {
            try {
                long modelId = modelo.MvfMpId;
                long variationfamily = modelo.MvfVfId;

                // Only failures while looking up or saving the link become 400, with the exception
                // message under error.
                try {
                    var model = _context.Models.FirstOrDefault(m => m.MpId == modelId);
                    var variation_family = _context.VariationFamilies.FirstOrDefault(m => m.VfId == variationfamily);

                    // When either id matches no row, nothing is inserted and no error is raised,
                    // so the caller still gets 200 with the unchanged list; for example, MvfMpId 5
                    // with no model 5 adds nothing.
                    if (model != null && variation_family != null)
                    {
                        var link = new ModelsVariationFamily
                        {
                            MvfMpId = modelId,
                            MvfVfId = variationfamily
                        };

                        _context.ModelsVariationFamilies.Add(link);
                        // The row is written before the list is read, so the new link appears in
                        // this same response; a failure here is answered as 400, not 500.
                        _context.SaveChanges();
                    } 
                } catch (Exception e) {
                    return StatusCode(
                            400,
                            new { error = e.Message }
                        );
                }
                // Same join as get, run after the insert so data holds the current links.
                var data = _context.ModelsVariationFamilies
                    .Join(_context.Models, 
                        models_variation_families => models_variation_families.MvfMpId,
                        Models => Models.MpId,
                        (models_variation_families, Models) => new {models_variation_families, Models})
                    .Join(_context.VariationFamilies,
                        h => h.models_variation_families.MvfVfId,
                        variation_families => variation_families.VfId,
                        (h, variation_families) => new { 
                            h.models_variation_families,
                            h.Models.MpName,
                            variation_families.VfName })
                    .ToList();
                
                return StatusCode(
                    200,
                    new { data });
            }
            catch (Exception e)
            {
                return StatusCode(
                    500,
                    new { message = e.Message }
                );
            }
        }

        // DELETE <ModelsVariationFamiliesController>
        [HttpDelete("{MvfId}")]
        public ActionResult delete(long MvfId)
        {
            try {
                // An id with no row is not an error: nothing is removed and the current list is
                // still returned with 200.
                var models_variation_families = _context.ModelsVariationFamilies.FirstOrDefault(m => m.MvfId == MvfId);

                if (models_variation_families != null)
                {
                    _context.ModelsVariationFamilies.Remove(models_variation_families);
                    // Saved before the list query below, so the removed link is already absent
                    // from data.
                    _context.SaveChanges();
                }

                var data = _context.ModelsVariationFamilies
                    .Join(_context.Models, 
                        models_variation_families => models_variation_families.MvfMpId,
                        Models => Models.MpId,
                        (models_variation_families, Models) => new {models_variation_families, Models})
                    .Join(_context.VariationFamilies,
                        h => h.models_variation_families.MvfVfId,
                        variation_families => variation_families.VfId,
                        (h, variation_families) => new { 
                            h.models_variation_families,
                            h.Models.MpName,
                            variation_families.VfName })
                    .ToList();

                return StatusCode(
                    200,
                    new { data }
                );
            }
            catch (Exception e)
            {
                return StatusCode(
                    500,
                    new { message = e.Message }
                );
            }
        }
    }
}
