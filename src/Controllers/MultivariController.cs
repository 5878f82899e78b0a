/*
 * Read-only endpoints over the Multivari table: one returns every row, the other the rows whose
 * SerialNumber equals the given pId, both wrapped as data with 200. An empty result is answered
 * with 404 and a plain text message instead of an empty list, and any exception becomes 500 with
 * its message.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using melneto.Models;
using melneto.Models.Request;
using System.Collections.Generic;

// For more information on enabling Web API for empty projects, visit https://go.microsoft.com/fwlink/?LinkID=397860

namespace melneto.Controllers
{
    [Route("api/multivari/[action]")]
    [ApiController]
    public class MultivariController : ControllerBase
    {
        private readonly VELRANOContext _context;

        public MultivariController(VELRANOContext context)
        {
            _context = context;
        }

        // GET: <MultivariController>
        [HttpGet]
        public IActionResult get() {

            try {
                List<Multivari> data = _context.Multivari.ToList();

                if (data.Count == 0) {
                    // An empty table gives 404 with a bare string rather than an empty data array,
                    // so callers must handle both response shapes.
                    return NotFound("There are no defects.");
                }



                return StatusCode(
                    200,
                    new { data }
                );

            }
            catch (Exception e) {
                return StatusCode(
                    500,
                    new { message = e.Message }
                );
            }

        }

        // GET <MultivariController>/pId
        [HttpGet("{pId}")]
        public IActionResult GetByPId(string pId) {
            try {
                // Every row is loaded and the filter runs in memory with string equality, which is
                // exact and case-sensitive; for pId "a1", a row with serial "A1" does not match.
                List<Multivari> data = _context.Multivari.ToList();

                data = data.Where(multivari => multivari.SerialNumber == pId).ToList();

                if (data.Count == 0) {
                    return NotFound("The pID " + pId + " has no defects.");
                }

                return StatusCode(
                    200,
                    new { data }
                );
            }
            catch (Exception e) {
                return StatusCode(
                    500,
                    new { message = e.Message }
                );
            }
        }
    }
}
