/*
 * Exposes a JSON API for variation family values, reading and writing them through the injected
 * database context. Each action wraps its work in try/catch and turns an exception into a 500
 * response carrying the exception message in a Response wrapper. The get action returns the bare
 * list, while lookup and delete wrap their results in Response. Add and delete both end by
 * returning the whole list of values, so the caller sees the table after the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using melneto.Models;
using melneto.Models.Response;

namespace melneto.Controllers
{
	[Route("api/family-value/[action]")]
	[ApiController]
	public class VariationFamilyValueController : Controller
	{
		private readonly VELRANOContext _context;

		public VariationFamilyValueController(VELRANOContext context)
		{
			this._context = context;
		}

		// GET api/family-value/get
		[HttpGet]
		public IActionResult get()
		{
			try
			{
				var values = _context.VariationFamiliesValues.ToList();

				return Ok(values);
			}
			catch (Exception ex)
			{
				return StatusCode(StatusCodes.Status500InternalServerError, new Response<string>(ex.Message));
			}
		}

      
		// GET api/family-value/getByVfvId/{VfvId}
		[HttpGet("{VfvId}")]
		public IActionResult getByVfvId(long VfvId)
		{
			try {

               // Matches on the primary identifier only. A missing row gives a 404 with a plain
               // text message instead of the Response wrapper.
               var value = _context.VariationFamiliesValues.FirstOrDefault(vfv => vfv.VfvId == VfvId);

               if(value == null)
                   return NotFound($"The Variation Family Value with ID {VfvId} has not been found.");

               return StatusCode(StatusCodes.Status200OK, new Response<VariationFamiliesValue>(value));
			}
			catch (Exception ex)
			{
				return StatusCode(StatusCodes.Status500InternalServerError, new Response<string>(ex.Message));
			}
		}

	    [HttpPost]
		public IActionResult add([FromBody]VariationFamiliesValue vfvalue)
		{
			try
			{
				var VfvValue = vfvalue.VfvValue;
				var vfvVfId = vfvalue.VfvVfId;
              
		      // Errors from the existence checks or from SaveChanges are caught here and answered
		      // with 400, not the outer 500.
		      try {
                  // A value is inserted only when no row in any family already has the same text
                  // and the referenced family exists. Otherwise nothing is saved and the action
                  // still returns 200 with the current list. For example, posting text already
                  // stored under family 3 while targeting family 5 adds nothing.
                  if (!_context.VariationFamiliesValues.Any(vfv => vfv.VfvValue == VfvValue))
                  {
                     
	                  if(_context.VariationFamilies.Any(vf => vf.VfId == vfvVfId)){ 
	                  
	                  VariationFamiliesValue newValue = new VariationFamiliesValue
	                  {
	                     
	                     VfvVfId = vfvVfId,
	                     VfvValue = VfvValue,
	                    
	                  };
	                  _context.VariationFamiliesValues.Add(newValue);
	                  _context.SaveChanges();
                   }
                   
                  
                  }
              }
              catch (Exception ex)
                 {   return StatusCode(StatusCodes.Status400BadRequest, new Response<string>(ex.Message)); }
                 return Ok(_context.VariationFamiliesValues.ToList());
			}
			catch (Exception ex)
			{
				return StatusCode(StatusCodes.Status500InternalServerError, new Response<string>(ex.Message));
			}
		}


		// DELETE api/family-value/delete/{VfId}
		[HttpDelete("{VfId}")]
		public ActionResult delete([FromBody]VariationFamiliesValue vfvalue)
		{
			try
			{
				// The row to remove is chosen by the VfvId in the request body.
				var vfvalueId = vfvalue.VfvId;                
               
               
                  var storedValue = _context.VariationFamiliesValues.FirstOrDefault(v => v.VfvId == vfvalueId);

                  // When no row matches, nothing is removed and the list, ordered by family
                  // identifier, is still returned with 200.
                  if (storedValue != null)
                  {
                      _context.VariationFamiliesValues.Remove(storedValue);
                      _context.SaveChanges();
                  }


                  var values = _context.VariationFamiliesValues.OrderBy(v => v.VfvVfId).ToList();
                  return StatusCode(StatusCodes.Status200OK, new Response<List<VariationFamiliesValue>>(values));
               
            }
			catch (Exception ex)
			{
				return StatusCode(StatusCodes.Status500InternalServerError, new Response<string>(ex.Message));
			}
		}

	}
}
