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
				var d = _context.VariationFamiliesValues.ToList();

				return Ok(d);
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

               var vfi = new List<VariationFamily>();
               var d = _context.VariationFamiliesValues.FirstOrDefault(ds => ds.VfvId == VfvId);

               if(d == null)
                   return NotFound($"The Variation Family Value with ID {VfvId} has not been found.");

               return StatusCode(StatusCodes.Status200OK, new Response<VariationFamiliesValue>(d));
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
				var vfvVId = vfvalue.VfvVfId;
              
		      try {
                  if (!_context.VariationFamiliesValues.Any(pvf => pvf.VfvValue == VfvValue))
                  {
                     
	                  if(_context.VariationFamilies.Any(vf => vf.VfId == vfvVId)){ 
	                  
	                  VariationFamiliesValue VariationFamiliesValue = new VariationFamiliesValue
	                  {
	                     
	                     VfvVfId = vfvVId,
	                     VfvValue = VfvValue,
	                    
	                  };
	                  _context.VariationFamiliesValues.Add(VariationFamiliesValue);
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
				var vfvalueId = vfvalue.VfvId;                
                var var = _context.VariationFamiliesValues;
               
               
                  var pvf = var.FirstOrDefault(v => v.VfvId == vfvalueId);

                  if (pvf != null)
                  {
                      _context.VariationFamiliesValues.Remove(pvf);
                      _context.SaveChanges();
                  }


                  var g = var.OrderBy(v => v.VfvVfId).ToList();
                  return StatusCode(StatusCodes.Status200OK, new Response<List<VariationFamiliesValue>>(g));
               
            }
			catch (Exception ex)
			{
				return StatusCode(StatusCodes.Status500InternalServerError, new Response<string>(ex.Message));
			}
		}

	}
}
