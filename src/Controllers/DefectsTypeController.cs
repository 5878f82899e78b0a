using Microsoft.AspNetCore.Mvc;
using melneto.Models;
using melneto.Models.Request;
using System.Linq;

namespace melneto.Controllers
{
    /// <summary>
    /// Controller for defect types. This defines what a defect is, from missing ceramics
    /// or rings, to tears in the rope, or cuts in exposed ceramics.
    /// </summary>
    [Route("api/type/[action]")]
    [ApiController]
    public class DefectsTypeController : ControllerBase
    {
        /// <summary>
        /// Routes use the method name via [action], so DefectsTypeUpdate is reached at POST
        /// api/type/DefectsTypeUpdate/{DtId}, next to POST api/type/add.
        /// </summary>
        private readonly VELRANOContext _context;

        public DefectsTypeController(VELRANOContext context)
        {
            _context = context;
        }

        [HttpGet]
        public IActionResult get()
        {
            var defectsType = new List<DefectsType>();
            try
            {
                defectsType = _context.DefectsTypes.ToList();
            }
            catch (Exception e)
            {
                return StatusCode(500, new { error = e.Message });
            }
            return Ok(defectsType);
        }

        /// <summary>
        /// This function gets a defect type by its ID.
        /// </summary>
        /// <param name="DtId"></param>
        /// <returns></returns>
        [HttpGet("{DtId}")]
        public ActionResult<DefectsType> GetByDtId(long DtId)
        {
            try
            {
                var defectsType = _context.DefectsTypes.Where(dt => dt.DtId == DtId).FirstOrDefault();
                // This writes the entity to standard output on every lookup, including when none
                // is found.
                Console.WriteLine(defectsType);
                if (defectsType is null)
                {
                    return NotFound($"The Defects Type with ID {DtId} has not been found.");
                }
                // On success the row is wrapped as defectsType in the body.
                return StatusCode(200, new { defectsType = defectsType });
            }
            catch (Exception e)
            {
                return StatusCode(500, new { error = e.Message });
            }
        }

        /// <summary>
        /// Adds a defect type if none with the same name exists yet.
        /// </summary>
        /// <param name="defectsType"></param>
        /// <returns></returns>
        [HttpPost]
        public IActionResult add([FromBody] DefectsTypeRequest defectsType)
        {
            List<DefectsType> defectsTypes;
            try
            {
                var typeName = defectsType.DtName;
                var r = defectsType.DtR;
                var g = defectsType.DtG;
                var b = defectsType.DtB;
                var a = defectsType.DtA;

                // The colour channels DtR, DtG, DtB and DtA are stored as given, with no range
                // check. The name alone decides whether a new row is added.
                var defect = _context.DefectsTypes.Where(dt => dt.DtName == typeName).FirstOrDefault();
                // An existing name means no insert and no colour change, and a 200 with the full
                // list follows either way.
                if (defect is null)
                {
                    var newDefect = new DefectsType()
                    {
                        DtName = typeName,
                        DtR = r,
                        DtG = g,
                        DtB = b,
                        DtA = a
                    };
                    _context.DefectsTypes.Add(newDefect);
                    _context.SaveChanges();
                }
            }
            catch (Exception e)
            {
                // Save failures answer 400 under the key exception, and the reload below runs
                // outside the try.
                return StatusCode(400, new { exception = e.Message });
            }
            defectsTypes = _context.DefectsTypes.ToList();
            return Ok(defectsTypes);
        }

        /// <summary>
        /// Update a defect type by its ID.
        /// </summary>
        /// <param name="DtId"></param>
        /// <param name="defectsType"></param>
        /// <returns></returns>
        [HttpPost("{DtId}")]
        public IActionResult DefectsTypeUpdate(long DtId, DefectsTypeRequest defectsType)
        {
            // Label variables inside of the class to those comming in from the request.
            var DtName = defectsType.DtName;
            // The parameter has no [FromBody], but [ApiController] binds complex parameters from
            // the body anyway.
            var DtR = defectsType.DtR;
            var DtG = defectsType.DtG;
            var DtB = defectsType.DtB;
            var DtA = defectsType.DtA;

            // Find the dt (Defects Type) to update with DtId.
            var dt = _context.DefectsTypes.Where(dt => dt.DtId == DtId).FirstOrDefault();

            // If there is a dt, update the required fields, and then save it in the database.
            if (dt != null )
            { 
                dt.DtName = DtName;
                dt.DtR = DtR;
                dt.DtG = DtG;
                dt.DtB = DtB;
                dt.DtA = DtA;
                _context.SaveChanges();
            }

            // An unknown DtId changes nothing and still answers 200 with the full list, unlike the
            // size update, which gives 404.
            var dtList = _context.DefectsTypes.ToList();
            return Ok(dtList);
        }

        /// <summary>
        /// Deletes a defect type by its ID.
        /// </summary>
        /// <param name="DtId"></param>
        /// <returns></returns>
        [HttpDelete("{DtId}")]
        public IActionResult delete(long DtId)
        {
            try
            {
                var defectsType = _context.DefectsTypes.Where(dt => dt.DtId == DtId).FirstOrDefault();
                // Deleting a missing id is not an error; the current list is returned wrapped as
                // defectsTypes.
                if (defectsType is not null)
                {
                    _context.DefectsTypes.Remove(defectsType);
                    _context.SaveChanges();
                }

                var defectsTypes = _context.DefectsTypes.ToList();
                return StatusCode(200, new { defectsTypes = defectsTypes });
            }
            catch (Exception e)
            {
                return StatusCode(500, new { error = e.Message });
            }
        }
    }
}
