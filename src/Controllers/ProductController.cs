/*
 * Exposes product records over HTTP, reading and writing them through one database context that is
 * shared by every action. Each listing inner-joins Products to Models on PMpId = MpId and replaces
 * the model with four of its fields. The add, update and delete actions each change at most one
 * product. Add and delete use that product's serial number or ID, save right away, and then query
 * again for the result. Most actions map any exception to status 500 with its message in the body.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using melneto.Models;
using Microsoft.Net.Http.Headers;
using melneto.Models.Request;
using melneto.Models.Response;
using System.Linq;

namespace melneto.Controllers
{
    /// <summary>
    /// The [action] token takes the method name, and the method's own template is added after it,
    /// so GetByPId answers at api/product/GetByPId/{pId}.
    /// </summary>
    [Route("api/product/[action]")]
    [ApiController]
    public class ProductController : Controller
    {
        /// <summary>
        /// Every query and every SaveChanges call in this controller goes through this one context,
        /// which comes in through the constructor.
        /// </summary>
        private readonly VELRANOContext _context;
        public ProductController(VELRANOContext context)
        {
            this._context = context;
        }

        /// <summary>
        /// Gets all products in the database
        /// </summary>
        /// <returns>If API call successfull, returns Status 200 with all products in the database</returns>
        [HttpGet]
        public IActionResult get()
        {
            try
            {
                // This is an inner join, so a product whose PMpId matches no model's MpId is left
                // out of the list.
                var products = _context.Products
                .Join(_context.Models,
                    product => product.PMpId,
                    model => model.MpId,
                    (product, model) => new
                    {
                        product = product,
                        model = new
                        {
                            MpId = model.MpId,
                            MpName = model.MpName,
                            MpImage = model.MpImage,
                            MpUId = model.MpUId
                        }
                    })
                .ToList<dynamic>();

                // The list is wrapped in VELRANOResponse, while GetByPId and delete use Response,
                // so clients get different wrapper types.
                return StatusCode(200, new VELRANOResponse<List<dynamic>>(products));
            }

            catch (Exception ex)
            {
                return StatusCode(500, new Error<string>(ex.Message));

            }
        }

        /// <summary>
        /// Gets a Product that matches the ID
        /// </summary>
        /// <param name="pId">Product ID</param>
        /// <returns>Returns Status 200 with the Products that match the ID number. Otherwise Status 404 is returned</returns>
        [HttpGet("{pId}")]
        public ActionResult<Product> GetByPId(long pId)
        {
            try
            {
                // The join comes before the filter, so a product that exists but has no matching
                // model gives an empty list here.
                var products = _context.Products
                .Join(_context.Models,
                    product => product.PMpId,
                    model => model.MpId,
                    (product, model) => new { product, model })
                .Where(h => h.product.PId == pId)
                .Select(m => new
                {
                    product = m.product,
                    model = new
                    {
                        MpId = m.model.MpId,
                        MpName = m.model.MpName,
                        MpImage = m.model.MpImage,
                        MpUId = m.model.MpUId
                    }
                })
                .ToList<dynamic>();

                // When the join finds nothing, for example pId 7 with no such row, the result is
                // 404 rather than an empty 200.
                if (products.Count == 0)
                {
                    return NotFound($"The Product with ID {pId} has not been found.");
                }
                else
                {
                    return StatusCode(200, new Response<List<dynamic>>(products));
                }

            }
            catch (Exception ex)
            {
                return StatusCode(500, new Error<string>(ex.Message));

            }
        }

        /// <summary>
        /// Get Products by Model ID 
        /// </summary>
        /// <param name="PMpId">Model ID</param>
        /// <returns>If API call successfull, returns Status 200 with all product in the database that match the Model ID. Otherwise if no matching products exists, returns Status 404. Otherwise if an error occurs, returns 500</returns>
        [HttpGet("{PMpId}")]
        public IActionResult GetByModelId(long PMpId)
        {
            try
            {
                // Reads the Product entities as stored, without the join, so the model data is not
                // put into the response.
                List<Product> products = _context.Products.Where(product => product.PMpId == PMpId).ToList();
                // An empty match gives 404, whether or not any model with that ID exists.
                if (products.Count == 0)
                {
                    return NotFound("No matching defects has been found");
                }
                else
                {
                    return StatusCode(200, new VELRANOResponse<List<Product>>(products));
                }

            }
            catch (Exception ex)
            {
                return StatusCode(500, new Error<string>(ex.Message));

            }
        }

        /// <summary>
        /// Creates a Product entry in the database
        /// </summary>
        /// <param name="product">The Product object</param>
        /// <returns>Returns a status code as the result and error message in the body</returns>
        [HttpPost]
        public IActionResult add([FromBody] ProductRequest product)
        {
            try
            {
                string productSerialN = product.PSerialNumber;
                // Values that Convert cannot turn into a date or a number throw here, which ends
                // in the outer catch with status 500.
                DateTime creationDate = Convert.ToDateTime(product.PCreationDate);
                long productMPID = Convert.ToInt64(product.PMpId);

                try
                {
                    // The serial number is treated as unique: any existing row with the same
                    // serial blocks the insert.
                    Product result = _context.Products.FirstOrDefault(m => m.PSerialNumber == productSerialN);
                    // If no model has this ID, findModel is null, and the product is still saved
                    // with PMpId set to the requested value.
                    Model findModel = _context.Models.FirstOrDefault(m => m.MpId == productMPID);

                    if (result == null)
                    {
                        // The database assigns PId, so it is not set here.
                        Product newProduct = new Product() { PSerialNumber = productSerialN, PCreationDate = creationDate, PMpId = productMPID, PMp = findModel};
                        _context.Products.Add(newProduct);
                        _context.SaveChanges();
                    }
                    else
                    {
                        return StatusCode(400, new Response<string>("Serial number already exists"));
                    }
                }
                catch (Exception ex)
                {
                    // Errors from the lookups or from SaveChanges inside this block return 400,
                    // not the 500 used elsewhere.
                    return StatusCode(400, new Response<string>(ex.Message));
                }

                // The new row is found again by its serial number to read back its generated PId.
                // Because duplicates were refused, this normally yields one element.
                IQueryable<dynamic> products = _context.Products.Where(product => product.PSerialNumber == productSerialN)
                .Select(product => new { 
                    ProductId = product.PId, 
                    ProductSerial = product.PSerialNumber, 
                    ProductCreationDate = product.PCreationDate 
                });

                return StatusCode(200, new VELRANOResponse<List<dynamic>>(products.ToList())); 

            }
            catch (Exception e)
            {
                // This catches conversion failures and errors from the read-back query.
                return StatusCode(500, new Error<string>(e.Message));
            }
        }

        /// <summary>
        /// Updates a Product entry in the database
        /// </summary>
        /// <param name="PId">The Product ID</param>
        /// <param name="productUp">The Product object</param>
        /// <returns>Returns Status 200 with all products and their models</returns>
        [HttpPut("{PId}")]
        public IActionResult ProductUpdate(long PId, [FromBody] ProductRequest productUp)
        {
            // Nothing here is inside a try, so conversion or database errors are not turned into a
            // status code by this method.
            string productSerialN = productUp.PSerialNumber;
            DateTime creationD = Convert.ToDateTime(productUp.PCreationDate);
            long MPID = Convert.ToInt64(productUp.PMpId);
            Product result = _context.Products.FirstOrDefault(p => p.PId == PId);

            // An unknown PId changes nothing and still returns 200 with the full list. Unlike add,
            // this method does not check the serial number for duplicates.
            if (result != null)
            {

                result.PSerialNumber = productSerialN;
                result.PCreationDate = creationD;
                // Only the foreign key is changed; the PMp navigation on the tracked entity is not
                // set.
                result.PMpId = MPID;
                _context.SaveChanges();
            }

            // The response is the whole joined product list, not just the updated row.
            var products = _context.Products
                .Join(_context.Models,
                    product => product.PMpId,
                    model => model.MpId,
                    (product, model) => new
                    {
                        product = product,
                        model = new
                        {
                            MpId = model.MpId,
                            MpName = model.MpName,
                            MpImage = model.MpImage,
                            MpUId = model.MpUId
                        }
                    })
                .ToList();

            // Ok sends the bare list with no response wrapper, unlike the other actions.
            return Ok(products);
        }



        /// <summary>
        /// Deletes an entry in the database based on the ID
        /// </summary>
        /// <param name="PId">The Product ID</param>
        /// <returns>Returns a status code as the result and error message in the body</returns>
        [HttpDelete("{PId}")]
        public ActionResult delete(long PId)
        {
            try
            {
                Product result = _context.Products.FirstOrDefault(p => p.PId == PId);

                // Deleting a PId that does not exist is not an error; the action still answers 200
                // with the remaining products.
                if (result != null)
                {
                    _context.Products.Remove(result);
                    _context.SaveChanges();
                }

                // Unlike the other listings, no ToList call is made here, so the query stays
                // deferred until something enumerates it.
                IQueryable<dynamic> results = _context.Products.Join(_context.Models, product => product.PMpId, model => model.MpId, (product, model) => new { product, model })
                .Select(m => new {
                    product = m.product,
                    model = new {
                        MpId = m.model.MpId,
                        MpName = m.model.MpName,
                        MpImage = m.model.MpImage,
                        MpUId = m.model.MpUId
                    }
                });

                // Errors raised while the deferred query runs may not reach the catch below if
                // enumeration happens after this return.
                return StatusCode(200, new Response<IQueryable<dynamic>>(results));
            }
            catch (Exception ex)
            {
                // This catches failures from the lookup and from SaveChanges.
                return StatusCode(500, new Error<string>(ex.Message));
            }
        }
    }
}
