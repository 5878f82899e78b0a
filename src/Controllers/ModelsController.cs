/*
 * Serves HTTP endpoints that list, fetch, create and delete model records along with their links
 * to variation families and defect types. Each response pairs a model with its variation families
 * and defect types. Each list is built by joining a link table to its lookup table and filtering
 * on the model's MpId. The create and delete actions write through the injected context, then
 * re-read every model so the client gets the updated set. Exceptions are caught and returned as a
 * status code with the exception message.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using melneto.Models;
using melneto.Models.Request;

namespace melneto.Controllers
{
    /// <summary>
    /// The [action] token becomes the method name, giving api/model/get, api/model/GetByMId/{mId},
    /// api/model/add and api/model/delete/{mId}.
    /// </summary>
    [Route("api/model/[action]")]
    [ApiController]
    public class ModelsController : Controller
    {
        /// <summary>
        /// Context injected by the framework; every query and save in this controller goes through
        /// it.
        /// </summary>
        private readonly VELRANOContext _context;

        public ModelsController(VELRANOContext context)
        {
            _context = context;
        }
        [HttpGet]
        public IActionResult get(){
            try{
                // Variation families come from ModelsVariationFamilies joined to VariationFamilies
                // on the family id and filtered to this model's MpId. Defect type names use the
                // same pattern through ModelsDefectsTypes. A model with no links gets empty lists
                // rather than null.
                var models = _context.Models.Select(m =>
                    new { 
                        Model = m, 
                        VariationFamilies = _context.ModelsVariationFamilies.Join(_context.VariationFamilies, mvf => mvf.MvfVfId, vaf => vaf.VfId, (mvf, vaf) => new { mvf,vaf }).Where(x => x.mvf.MvfMpId == m.MpId).Select(x => new { x.vaf.VfId, x.vaf.VfName, x.vaf.VfType }).ToList(), 
                        DefectTypes = _context.ModelsDefectsTypes.Join(_context.DefectsTypes, mdt => mdt.MdtDtId, types => types.DtId, (mdt, types) => new { mdt, types }).Where(x => x.mdt.MdtMpId == m.MpId).Select(x => new { x.types.DtName }).ToList()
                    }).ToList();
                // The list is wrapped in an object whose Model property holds it.
                return StatusCode(200, new{Model = models});
            } catch (Exception ex)
            {
                return StatusCode(500, new { message = ex.Message });
            }
        }

        [HttpGet("{mId}")]
        public ActionResult<Model> GetByMId(long mId)
        {
            try
            {
                // Same projection as the list endpoint but restricted to one MpId, so the result
                // holds zero or one entry.
                var models = _context.Models.Where(m => m.MpId == mId).Select(m =>
                        new
                        {
                            Model = m,
                            VariationFamilies = _context.ModelsVariationFamilies.Join(_context.VariationFamilies, mvf => mvf.MvfVfId, vaf => vaf.VfId, (mvf, vaf) => new { mvf, vaf }).Where(x => x.mvf.MvfMpId == m.MpId).Select(x => new { x.vaf.VfId , x.vaf.VfName, x.vaf.VfType}).ToList(),
                            DefectTypes = _context.ModelsDefectsTypes.Join(_context.DefectsTypes, mdt => mdt.MdtDtId, types => types.DtId, (mdt, types) => new { mdt, types }).Where(x => x.mdt.MdtMpId == m.MpId).Select(x => new { x.types.DtName }).ToList()
                        }).ToList();
                // An unmatched id, such as 42 with no row, yields an empty list and so a 404 with
                // a text message instead of an empty 200 body.
                if (models.Count == 0)
                {
                    return NotFound($"The Model Type with ID {mId} has not been found.");
                }
                return StatusCode(200, new{ Model= models.ToList()});
            }
            catch (Exception ex)
            {
                return StatusCode(500, new { message = ex.Message });
            }
        }

        [HttpPost]
        public async Task<IActionResult> add([FromForm] ModelRequest modelo)
        {
            try
            {
                // Values come from the multipart form: the image is an uploaded file, and the two
                // collections supply only the ids used for linking.
                var modelName = modelo.MpName;
                var modelImage = modelo.MpImage;
                var modelVF = modelo.VariationF;
                var modelDT = modelo.DefectT;
                try
                {
                    // A name that already exists causes no insert, yet the call still falls
                    // through and returns the current list with 200.
                    var existingModel = _context.Models.FirstOrDefault(m => m.MpName == modelName);
                    if (existingModel == null)
                    {
                        byte[]? imageBytes = null;
                        if (modelImage != null)
                        {
                            // The upload is buffered in memory so it can be stored as a byte
                            // array; without a file the image stays null.
                            using (var ms = new MemoryStream())
                            {
                                await modelImage.CopyToAsync(ms);
                                imageBytes = ms.ToArray();
                            }
                        }
                        // MpUId is set to the fixed value 1 for every new model.
                        var model = new Model()
                        {
                            MpName = modelName,
                            MpImage = imageBytes,
                            MpUId = 1
                        };
                        _context.Models.Add(model);
                        // This save assigns the new model's MpId, which the link rows below need.
                        _context.SaveChanges();

                        // Retrieve the ID of the newly created model
                        var newModel = _context.Models.Where(m => m.MpName == modelName).OrderByDescending(t => t.MpId).FirstOrDefault();
                        // The new id is read back by name, taking the highest MpId. Each link row
                        // then uses that id and is saved by its own SaveChanges call, so rows
                        // saved before an exception stay in the database.
                        if (modelVF != null)
                        {
                            foreach (var vf in modelVF)
                            {
                                var modelVarF = new ModelsVariationFamily()
                                {
                                    MvfMpId = newModel.MpId,
                                    MvfVfId = vf.VfId
                                };
                                _context.ModelsVariationFamilies.Add(modelVarF);
                                _context.SaveChanges();
                            }
                        }

                        if (modelDT != null)
                        {
                            foreach (var dt in modelDT)
                            {
                                var modelDfT = new ModelsDefectsType()
                                {
                                    MdtMpId = newModel.MpId,
                                    MdtDtId = dt.DtId
                                };
                                _context.ModelsDefectsTypes.Add(modelDfT);
                                _context.SaveChanges();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Insert errors return 400 with the message; errors in the final listing below
                    // reach the outer handler and return 500.
                    return StatusCode(400,new {message = ex.Message});
                }
                // This projection flattens the model's fields and adds DtId to each defect type,
                // so the add response differs in shape from get and delete.
                var models = _context.Models.Select(m =>
                            new
                            {
                                m.MpId,
                                m.MpName,
                                m.MpImage,
                                VariationFamilies = _context.ModelsVariationFamilies.Join(_context.VariationFamilies, mvf => mvf.MvfVfId, vaf => vaf.VfId, (mvf, vaf) => new { mvf, vaf }).Where(x => x.mvf.MvfMpId == m.MpId).Select(x => new { x.vaf.VfId, x.vaf.VfName, x.vaf.VfType }).ToList(),
                                DefectTypes = _context.ModelsDefectsTypes.Join(_context.DefectsTypes, mdt => mdt.MdtDtId, types => types.DtId, (mdt, types) => new { mdt, types }).Where(x => x.mdt.MdtMpId == m.MpId).Select(x => new { x.types.DtId,x.types.DtName }).ToList()
                            }).ToList();
                return StatusCode(200, new { Model = models });
            }
            catch (Exception ex)
            {
                return StatusCode(500, new { message = ex.Message });
            }
        }

        [HttpDelete("{mId}")]
        public ActionResult delete(long mId){
            try{
                // The two link queries are deferred and run only when the foreach loops enumerate
                // them.
                var model = _context.Models.FirstOrDefault(m => m.MpId == mId);
                var modelDefectsType = _context.ModelsDefectsTypes.Where(m => m.MdtMpId == mId);
                var modelsVariationFamilies = _context.ModelsVariationFamilies.Where(m => m.MvfMpId == mId);
                // An unknown id changes nothing and the action still returns 200 with the full
                // list.
                if(model != null)
                {
                    _context.Models.Remove(model);
                    foreach (var md in modelDefectsType)
                    {
                        _context.ModelsDefectsTypes.Remove(md);
                    }
                    foreach (var md in modelsVariationFamilies)
                    {
                        _context.ModelsVariationFamilies.Remove(md);
                    }
                    // A single SaveChanges commits the model removal and all its link removals
                    // together.
                    _context.SaveChanges();
                }
                var models = _context.Models.Select(m =>
                    new { 
                        Model = m, 
                        VariationFamilies = _context.ModelsVariationFamilies.Join(_context.VariationFamilies, mvf => mvf.MvfVfId, vaf => vaf.VfId, (mvf, vaf) => new { mvf, vaf }).Where(x => x.mvf.MvfMpId == m.MpId).Select(x => new { x.vaf.VfId, x.vaf.VfName, x.vaf.VfType }).ToList(), 
                        DefectTypes = _context.ModelsDefectsTypes.Join(_context.DefectsTypes, mdt => mdt.MdtDtId, types => types.DtId, (mdt, types) => new { mdt, types }).Where(x => x.mdt.MdtMpId == m.MpId).Select(x => new { x.types.DtName }).ToList()
                    }).ToList();
                // Same response shape as the get endpoint.
                return StatusCode(200, new{Model = models});
            }catch(Exception ex)
            {
                return StatusCode(500, new { message = ex.Message });
            }
        }
    }
}
