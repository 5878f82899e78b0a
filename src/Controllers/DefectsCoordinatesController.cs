/*
 * Exposes create, read, update and delete endpoints for DefectsCoordinates rows through the
 * injected VELRANOContext. Routes use [action], so each method name becomes a URL segment, such as
 * api/coordinates/add. Each write endpoint (add, update, delete) saves its change and then answers
 * with the whole table rather than the single row it touched. Errors are reported differently:
 * get, GetByDsId and delete return 500 with the exception message, add returns 400, and the update
 * method catches nothing.
 */
using Microsoft.AspNetCore.Mvc;
using melneto.Models;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using melneto.Models.Request;

namespace melneto.Controllers
{
    /// <summary>
    /// Controller for all defect points, which describe in exact detail completely where
    /// any given defect is on a rope or OD pipe.
    /// </summary>
    [Route("api/coordinates/[action]")]
    [ApiController]
    public class DefectsCoordinatesController : ControllerBase
    {
        /// <summary>
        /// Every action reads and saves through this one context instance, so a tracked entity's
        /// property changes are written by the next SaveChanges call.
        /// </summary>
        private readonly VELRANOContext _context;

        public DefectsCoordinatesController(VELRANOContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns every coordinate row at api/coordinates/get.
        /// </summary>
        [HttpGet]
        public IActionResult get()
        {
            try
            {
                // ToList runs the query at once, so a database failure is raised inside the try
                // block and becomes a 500 response.
                var defectCoordinate = _context.DefectsCoordinates.ToList();
                if (defectCoordinate is null)
                {
                    return NotFound("The Defects Coordinate has not been found.");
                }
                return Ok(defectCoordinate);
            }
            catch (Exception e)
            {
                return StatusCode(500, new { error = e.Message });
            }
        }

        /// <summary>
        /// This function gets a defect coordinate by its ID.
        /// </summary>
        /// <param name="DcId"></param>
        /// <returns></returns>
        [HttpGet("{DcId}")]
        public ActionResult<DefectsCoordinate> GetByDsId(long DcId)
        {
            try
            {
                // FirstOrDefault yields null when no row has this id, which turns into a 404
                // instead of an exception.
                var defectCoordinateByDcId = _context.DefectsCoordinates.Where(dc => dc.DcId == DcId).FirstOrDefault();
                if (defectCoordinateByDcId is null)
                {
                    return NotFound("The Defects Coordinate has not been found.");
                }
                return Ok(defectCoordinateByDcId);
            }
            catch (Exception e)
            {
                return StatusCode(500, new { error = e.Message });
            }
        }

        /// <summary>
        /// This function adds a defect coordinate to the database.
        /// </summary>
        /// <param name="defectCoordinate"></param>
        /// <returns></returns>
        [HttpPost]
        public IActionResult add([FromBody] DefectsCoordinateRequest defectCoordinate)
        {
            try
            {
                // Only DcType, DcCoordinates and DcDId are copied from the request, so DcId on the
                // new entity is left at its default.
                var dcType = defectCoordinate.DcType;
                var dcCoordinates = defectCoordinate.DcCoordinates;
                var dcDId = defectCoordinate.DcDId;
                var newCoordinate = new DefectsCoordinate()
                {
                    DcType = dcType,
                    DcCoordinates = dcCoordinates,
                    DcDId = dcDId
                };
                _context.DefectsCoordinates.Add(newCoordinate);
                // If the insert fails here, the catch block reports it as 400, not 500.
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                return StatusCode(400, new { exception = e.Message });
            }
            // The table is re-read outside the try block, so a failure at this point is not caught
            // by this method.
            var defectReport = _context.DefectsCoordinates.ToList();
            if (defectReport is null)
            {
                return NotFound("The Defects Coordinate has not been found.");
            }
            return Ok(defectReport);
        }

        /// <summary>
        /// Given a defect coordinate id, update it's properities.
        /// </summary>
        /// <param name="DcId"></param>
        /// <param name="defectCoordinate"></param>
        /// <returns></returns>
        [HttpPut("{DcId}")]
        public IActionResult DefectsCoordinateUpdate(long DcId, [FromBody] DefectsCoordinateRequest defectCoordinate)
        {
            // There is no try block in this action, so a database exception propagates out of the
            // method.
            var DcType = defectCoordinate.DcType;
            var DcCoordinates = defectCoordinate.DcCoordinates;
            var DcDId = defectCoordinate.DcDId;
            // The row found here is tracked by the context, so the assignments below are written
            // by SaveChanges without any explicit Update call.
            var defectsCoordinate = _context.DefectsCoordinates.Where(dc => dc.DcId == DcId).FirstOrDefault();

            if (defectsCoordinate != null)
            {
                defectsCoordinate.DcType = DcType;
                defectsCoordinate.DcCoordinates = DcCoordinates;
                defectsCoordinate.DcDId = DcDId;
                _context.SaveChanges();
            }
            else
            {
                return NotFound("The Defects Coordinate has not been found.");
            }

            // After a successful update the caller receives the full table, not just the edited
            // row.
            var defectReport = _context.DefectsCoordinates.ToList();
            if (defectReport is null)
            {
                return NotFound("The Defects Coordinate has not been found.");
            }
            return Ok(defectReport);
        }

        /// <summary>
        /// Deletes a defect coordinate by ID.
        /// </summary>
        /// <param name="DcId"></param>
        /// <returns></returns>
        [HttpDelete("{DcId}")]
        public ActionResult delete(long DcId)
        {
            try
            {
                // ToList collects every row with this id, and RemoveRange deletes all of them; an
                // unknown id deletes nothing and still returns 200 with the current list.
                var defectCoordinate = _context.DefectsCoordinates.Where(dc => dc.DcId == DcId).ToList();
                if (defectCoordinate.Any())
                {
                    _context.DefectsCoordinates.RemoveRange(defectCoordinate);
                    _context.SaveChanges();
                }

                // Below gets all of the current coordinate in the database.
                var dcList = _context.DefectsCoordinates.ToList();
                if (dcList is null)
                {
                    return NotFound("The Defects Coordinate has not been found.");
                }
                return Ok(dcList);
            }
            catch (Exception e)
            {
                return StatusCode(500, new { error = e.Message });
            }
        }
    }
}
