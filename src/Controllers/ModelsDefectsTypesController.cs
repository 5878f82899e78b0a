/*
 * Lists, adds and removes links between model rows and defect type rows over HTTP, and every
 * action answers with the full list of links. Each list is built by joining ModelsDefectsTypes to
 * Models on MdtMpId = MpId and to DefectsTypes on MdtDtId = DtId. Because these are inner joins, a
 * link whose model or defect type row is missing is left out. Add and delete call SaveChanges
 * before the list query runs, so the list they return already shows their change.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using melneto.Models;
using melneto.Models.Request;
using melneto.Models.Response;

namespace melneto.Controllers
{
    [Route("api/model-defect-types/[action]")]
    [ApiController]
    public class ModelsDefectsTypesController : Controller
    {
        /// <summary>
        /// This is the one context that every action reads from and writes through.
        /// </summary>
        private readonly VELRANOContext _context;

        public ModelsDefectsTypesController(VELRANOContext context)
        {
            _context = context;
        }

        [HttpGet]
        public IActionResult get()
        {

            try
            {

                // The query is only built here and runs at ToList, which is inside the try, so a
                // database error goes to the 500 branch. For example, a link with MdtMpId 3 and
                // MdtDtId 5 is listed only if model 3 and defect type 5 both exist.
                var joinedDatas = _context.ModelsDefectsTypes
                                .Join(_context.Models,
                               models_defect_types => models_defect_types.MdtMpId,
                               Models => Models.MpId,
                               (models_defect_types, Models) => new { models_defect_types, Models })
                               .Join(_context.DefectsTypes,
                               h => h.models_defect_types.MdtDtId,
                               types => types.DtId,
                               (h, types) => new { h.models_defect_types, h.Models.MpName, types.DtName });




                // Each item nests the whole link entity under models_defect_types, next to MpName
                // and DtName.
                return StatusCode(200, new ResponseData<List<dynamic>>(joinedDatas.ToList<dynamic>()));

            }
            catch (Exception err)
            {
                return StatusCode(500, new ResponseError<string>(err.Message));
            }
        }
        [HttpPost]
        public IActionResult add([FromBody] ModelsDefectsTypeRequest modelo)
        {

            try
            {
                var modelId = modelo.MdtMpId;
                var defecto = modelo.MdtDtId;
                // Errors while looking up or saving give 400, errors after this block give 500, both
                // with only the message.
                try
                {
                    // Both lookups must find a row. If either is missing, nothing is saved, no
                    // error is raised, and the reply is still 200 with the unchanged list.
                    var modelorow = _context.Models.FirstOrDefault(m => m.MpId == modelId);
                    var defectorow = _context.DefectsTypes.FirstOrDefault(m => m.DtId == defecto);
                    if (modelorow != null && defectorow != null)
                    {

                        // MdtId is not set here. The code does not check whether a link with the
                        // same two ids already exists, so adding a pair twice creates a second row
                        // unless the save fails.
                        var modelos_defecto = new ModelsDefectsType();
                        modelos_defecto.MdtMpId = modelId;
                        modelos_defecto.MdtDtId = defecto;
                        _context.ModelsDefectsTypes.Add(modelos_defecto);
                        _context.SaveChanges();
                    }
                  
                }
                catch (Exception err){
                    return StatusCode(400, new ResponseError<string>(err.Message));
                }
                // Unlike get and delete, this projection flattens the link's three ids, so the
                // item shape in add's reply differs from theirs.
                var joinedDatas = _context.ModelsDefectsTypes
                               .Join(_context.Models,
                              models_defect_types => models_defect_types.MdtMpId,
                              Models => Models.MpId,
                              (models_defect_types, Models) => new { models_defect_types, Models })
                              .Join(_context.DefectsTypes,
                              h => h.models_defect_types.MdtDtId,
                              types => types.DtId,
                              (h, types) => new {
                                  h.models_defect_types.MdtId,
                                  h.models_defect_types.MdtMpId,
                                  h.models_defect_types.MdtDtId,
                                  h.Models.MpName,
                                  types.DtName
                              });




                return StatusCode(200, new ResponseData<List<dynamic>>(joinedDatas.ToList<dynamic>()));

            }
            catch (Exception err)
            {
                return StatusCode(500, new ResponseError<string>(err.Message));
            }

        }
        /// <summary>
        /// The id is the route segment after the action name, as in DELETE
        /// api/model-defect-types/delete/7.
        /// </summary>
        [HttpDelete("{MdtId}")]
        public ActionResult delete(long MdtId)
        {
            try
            {
                var modelorow = _context.ModelsDefectsTypes.FirstOrDefault(m => m.MdtId == MdtId);
               
                // An unknown id is not treated as an error: nothing is removed and the reply is
                // 200 with the current list.
                if (modelorow != null)
                {
                    _context.ModelsDefectsTypes.Remove(modelorow);
                    _context.SaveChanges();

                }
                var joinedDatas = _context.ModelsDefectsTypes
                              .Join(_context.Models,
                             models_defect_types => models_defect_types.MdtMpId,
                             Models => Models.MpId,
                             (models_defect_types, Models) => new { models_defect_types, Models })
                              .Join(_context.DefectsTypes,
                              h => h.models_defect_types.MdtDtId,
                              types => types.DtId,
                              (h, types) => new { h.models_defect_types, h.Models.MpName, types.DtName });

                return StatusCode(200, new ResponseData<List<dynamic>>(joinedDatas.ToList<dynamic>()));


            }
            catch (Exception err)
            {
                // A failure while removing, saving or querying returns 500 with only the exception
                // message.
                return StatusCode(500, new ResponseError<string>(err.Message));
            }
        }
    }
}
