/*
 * Exposes HTTP endpoints to list, fetch, create, update and delete variation families and their
 * string values, reading and writing through the injected EF Core context. On success, every
 * action except getByVfId answers with the full list of families, each paired with its values,
 * built by the same join projection; getByVfId filters that list to one id. Writes call
 * SaveChanges after each change, so a new family has its generated id before its values are
 * inserted. Errors become a 500 carrying the exception message, except in the update action, which
 * has no catch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using melneto.Models;
using melneto.Models.Request;
using melneto.Models.Response;

namespace melneto.Controllers
{
    /// <summary>
    /// [action] is replaced by the method name, so the paths are, for example, api/family/get and
    /// api/family/delete/{VfId}.
    /// </summary>
    [Route("api/family/[action]")]
    [ApiController]
    public class VariationFamilyController: Controller
    {
        private readonly VELRANOContext _context;
        
        public VariationFamilyController(VELRANOContext context)
        {
            _context = context;
        }

        [HttpGet]
        public IActionResult get()
        {
            try
            {
                // The outer join key is c.VfId rather than vf.VfId, so each value of c is paired
                // with every family row. The Where repeats the join condition. Distinct collapses
                // the repeats: for example, 3 families and 2 values give 6 pairs, which reduce to
                // 2.
                var families = _context.VariationFamilies.Select(c => new
                {
                    VariationFamily = c,
                    Values = _context.VariationFamilies.Join(_context.VariationFamiliesValues, vf => c.VfId, vaf => vaf.VfvVfId,
                        (vf, vaf) => new { vf, vaf }).Where(tx => c.VfId == tx.vaf.VfvVfId).Select(tx => new { tx.vaf.VfvId, tx.vaf.VfvValue }).Distinct().ToList()
                }).ToList();

                return StatusCode(200, new { data = families });
            }
            catch (Exception e)
            {
                return StatusCode(500, new { message = e.Message });
            }
        }
        
        [HttpGet("{VfId}")]
        public IActionResult getByVfId(long VfId)
        {
            try
            {
                var families = _context.VariationFamilies.Where(v => v.VfId == VfId).Select(c => new
                {
                    VariationFamily = c,
                    Values = _context.VariationFamilies.Join(_context.VariationFamiliesValues, vf => c.VfId, vaf => vaf.VfvVfId,
                        (vf, vaf) => new { vf, vaf }).Where(tx => c.VfId == tx.vaf.VfvVfId).Select(tx => new { tx.vaf.VfvId, tx.vaf.VfvValue }).Distinct().ToList()
                }).ToList();

                // ToList never yields null, so an unknown id arrives here as an empty list and
                // gets the 404 text.
                if (families == null || families.Count == 0)
                {
                    return NotFound($"The Variation Family with ID {VfId} has not been found.");
                }
                
                return StatusCode(200, new { data = families });
            }
            catch (Exception e)
            {
                return StatusCode(500, new { message = e.Message });
            }
        }

        [HttpPost]
        public IActionResult add([FromBody] VariationFamilyRequest vfamily)
        {
            try
            {
                string vfamilyName = vfamily.VfName;
                List<string> values = vfamily.VfvValue;

                // If the name already exists, no rows are inserted, including the supplied values,
                // yet the action still returns 200 with the full list.
                VariationFamily existingFamily = _context.VariationFamilies.FirstOrDefault(vf => vf.VfName == vfamilyName);
                if (existingFamily == null)
                {
                    VariationFamily fam = new VariationFamily()
                    {
                        VfName = vfamilyName,
                        VfType = ""
                    };

                    _context.VariationFamilies.Add(fam);
                    // Saving here gives the family its generated VfId, which the value rows need
                    // as their foreign key.
                    _context.SaveChanges();

                    // Re-reads the family by name and takes the highest VfId as the row just
                    // added.
                    var record = _context.VariationFamilies.Where(t => t.VfName == vfamilyName).OrderByDescending(t => t.VfId).FirstOrDefault();
                    // A null value list throws here after the family is already saved, and the
                    // catch then returns 500.
                    foreach (var value in values)
                    {
                        VariationFamiliesValue newValue = new VariationFamiliesValue()
                        {
                            VfvValue = value,
                            VfvVfId = record.VfId
                        };

                        _context.VariationFamiliesValues.Add(newValue);
                        _context.SaveChanges();
                    }
                }
                
                // Without the extra Where, the join key alone still limits each family to its own
                // values. This response carries only VfId and VfName for each family.
                var families = _context.VariationFamilies.Select(c => new
                {
                    VariationFamily = new { c.VfId, c.VfName },
                    Values = _context.VariationFamilies.Join(_context.VariationFamiliesValues, vf => c.VfId, vaf => vaf.VfvVfId,
                        (vf, vaf) => new { vf, vaf }).Select(tx => new { tx.vaf.VfvId, tx.vaf.VfvValue }).Distinct().ToList()
                }).ToList();

                return StatusCode(200, new { data = families });
            }
            catch (Exception e)
            {
                return StatusCode(500, new { message = e.Message });
            }
        }
        
        /// <summary>
        /// There is no try/catch here, so database errors are not turned into the {message} 500
        /// response the other actions return.
        /// </summary>
        [HttpPost("{VfId}")]
        public IActionResult DefectsSizeUpdate(long VfId, [FromBody] VariationFamilyPutRequest vfamily)
        {
            string vfamilyName = vfamily.VfName;
            List<VariationFamiliesValue> values = vfamily.VfvValue;

            var family = _context.VariationFamilies.FirstOrDefault(vf => vf.VfId == VfId);
            if (family != null)
            {
                family.VfName = vfamilyName;
                family.VfType = "";
                _context.SaveChanges();

                foreach (var val in values)
                {
                    // An entry with an id edits the stored row found by VfvId alone, whichever
                    // family that row belongs to. Unknown ids are skipped silently, and stored
                    // values missing from the list are kept.
                    if (val.VfvId != null)
                    {
                        var storedValue = _context.VariationFamiliesValues.FirstOrDefault(vfv => vfv.VfvId == val.VfvId);
                        if (storedValue != null)
                        {
                            storedValue.VfvValue = val.VfvValue;
                            _context.SaveChanges();
                        }
                    }
                    else
                    {
                        // An entry without an id becomes a new value of this family.
                        VariationFamiliesValue valNew = new VariationFamiliesValue
                        {
                            VfvVfId = VfId,
                            VfvValue = val.VfvValue
                        };
                        _context.VariationFamiliesValues.Add(valNew);
                        _context.SaveChanges();
                    }
                    
                }
                
                var families = _context.VariationFamilies.Select(c => new
                {
                    VariationFamily = new { c.VfId, c.VfName },
                    Values = _context.VariationFamilies.Join(_context.VariationFamiliesValues, vf => c.VfId, vaf => vaf.VfvVfId,
                        (vf, vaf) => new { vf, vaf }).Select(tx => new { tx.vaf.VfvId, tx.vaf.VfvValue }).Distinct().ToList()
                }).ToList();

                return StatusCode(200, new { data = families });
            }

            // Returned with no body when VfId matches no family.
            return NotFound();
        }
        
        [HttpDelete("{VfId}")]
        public ActionResult delete(long VfId)
        {
            try
            {
                var vfamily = _context.VariationFamilies.FirstOrDefault(vf => vf.VfId == VfId);
                // A missing id is not treated as an error: nothing is removed, and the remaining
                // list is still returned with 200.
                if (vfamily != null)
                {
                    _context.VariationFamilies.Remove(vfamily);
                    _context.SaveChanges();
                }
                
                // This inner catch handles listing failures that occur after the delete has been
                // saved; the outer catch covers the lookup and the removal.
                try
                {
                    var families = _context.VariationFamilies.Select(c => new
                    {
                        VariationFamily = c,
                        Values = _context.VariationFamilies.Join(_context.VariationFamiliesValues, vf => c.VfId, vaf => vaf.VfvVfId,
                            (vf, vaf) => new { vf, vaf }).Where(tx => c.VfId == tx.vaf.VfvVfId).Select(tx => new { tx.vaf.VfvId, tx.vaf.VfvValue }).Distinct().ToList()
                    }).ToList();

                    return StatusCode(200, new { data = families });
                }
                catch (Exception e)
                {
                    return StatusCode(500, new { message = e.Message });
                }

            }
            catch (Exception e)
            {
                return StatusCode(500, new { message = e.Message });
            }
        }
    }
}
