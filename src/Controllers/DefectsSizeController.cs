using Microsoft.AspNetCore.Mvc;
using melneto.Models;
using melneto.Models.Request;
using System.Linq;

namespace melneto.Controllers
{
    /// <summary>
    /// Defects Size Controller, which stores all of the Defect Sizes. Each Defect has
    /// plenty of Defects Coordiantes, which store X, and Y coordinates on that defect. This class
    /// stores the overall size that defect.
    /// </summary>
    [Route("api/size/[action]")]
    [ApiController]
    public class DefectsSizeController : ControllerBase
    {
        /// <summary>
        /// Routes follow the method name through [action]. The add and DefectsSizeUpdate actions
        /// are both POST and differ only by path, for example api/size/add versus
        /// api/size/DefectsSizeUpdate/3.
        /// </summary>
        private readonly VELRANOContext _context;

        public DefectsSizeController(VELRANOContext context)
        {
            _context= context;
        }

        /// <summary>
        /// This function gets all of the Defect size (DefectsSize) from the database.
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public IActionResult get()
        {
            var defectsSizes = new List<DefectsSize>();
            try
            {
                defectsSizes = _context.DefectsSizes.ToList();
            }
            catch (Exception e)
            {
                return StatusCode(500, new { error = e.Message });
            }
            return Ok(defectsSizes);
        }

        /// <summary>
        /// Gets a defect size by ID.
        /// </summary>
        /// <param name="DsId"></param>
        /// <returns></returns>
        [HttpGet("{DsId}")]
        public IActionResult GetByDsId(long DsId)
        {
            try
            {
                var ds = _context.DefectsSizes.Where(ds => ds.DsId == DsId).FirstOrDefault();
                if (ds is null)
                {
                    return NotFound($"The Defects Size with ID {DsId} has not been found.");
                }
                // The row is wrapped as defectsSize in the body, so clients read that property
                // rather than the bare entity.
                return StatusCode(200, new { defectsSize = ds });
            }
            catch (Exception e)
            {
                return StatusCode(500, new { error = e.Message });
            }
        }

        /// <summary>
        /// Adds a defect size to the Database table, which is brand new and unique.
        /// </summary>
        /// <param name="defectSize"></param>
        /// <returns></returns>
        [HttpPost]
        public IActionResult add([FromBody] DefectSizeRequest defectSize)
        {
            List<DefectsSize> defectsSize;
            try
            {
                var sizeName = defectSize.DsName;
                var sizePx = defectSize.DsPx;
                // The name acts as the uniqueness key. If it already exists, nothing is written,
                // its stored DsPx is left unchanged, and the caller still gets 200 with the full
                // list.
                var size = _context.DefectsSizes.Where(ds => ds.DsName == sizeName).FirstOrDefault();
                if (size is null)
                {
                    var newSize = new DefectsSize()
                    {
                        DsName = sizeName,
                        DsPx = sizePx
                    };
                    _context.DefectsSizes.Add(newSize);
                    _context.SaveChanges();
                }
            }
            catch (Exception e)
            {
                // Errors here answer 400 under the key exception; the reload below is outside the
                // try.
                return StatusCode(400, new { exception = e.Message });
            }

            defectsSize = _context.DefectsSizes.ToList();
            return Ok(defectsSize);
        }

        /// <summary>
        /// Updates a defect size by DsID, and defect size.
        /// </summary>
        /// <param name="DsId"></param>
        /// <param name="defectsSize"></param>
        /// <returns></returns>
        [HttpPost("{DsId}")]
        public IActionResult DefectsSizeUpdate(long DsId, [FromBody] DefectSizeRequest defectsSize)
        {
            // Label variables inside of the class to those comming in from the request.
            var DsName = defectsSize.DsName;
            var DsPx = defectsSize.DsPx;

            // Find the Ds (Defects Size) to update with DsId.
            var ds = _context.DefectsSizes.Where(ds => ds.DsId == DsId).FirstOrDefault();

            // If there is an Ds, update the required fields, and then save it in the database.
            if (ds != null)
            {
                // No name check is made here, so renaming to a name already in use is accepted,
                // even though add would refuse it.
                ds.DsName = DsName;
                ds.DsPx = DsPx;
                _context.SaveChanges();

                return Ok(ds);
            }

            // An unknown DsId gives an empty 404. On success only the updated row is returned, not
            // the list.
            return NotFound();


        }

        /// <summary>
        /// Deletes a defect size by ID.
        /// </summary>
        /// <param name="DsId"></param>
        /// <returns></returns>
        [HttpDelete("{DsId}")]
        public ActionResult delete(long DsId)
        {
            try
            {
                var defectsSize = _context.DefectsSizes.Where(ds => ds.DsId == DsId).FirstOrDefault();
                if (defectsSize != null)
                {
                    // A missing DsId is not an error: nothing is removed and the remaining list is
                    // returned with 200.
                    _context.DefectsSizes.Remove(defectsSize);
                    _context.SaveChanges();
                }
                var defectsSizes = _context.DefectsSizes.ToList();
                return StatusCode(200, new { defectsSizes = defectsSizes });

            }
            catch (Exception e)
            {
                return StatusCode(500, new { error = e.Message });
            }
        }
    }
}
