/*
 * Exposes HTTP endpoints that list, create and delete the links between products and variation
 * family values, using the injected database context. Each action ends by rebuilding the same
 * joined list of every link with its product serial number and variation value, and returns it
 * with status 200. Any exception that escapes an action is answered with status 500 and only its
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using melneto.Models;
using melneto.Models.Request;
using melneto.Models.Response;

namespace melneto.Controllers
{
    /// <summary>
    /// The [action] token takes each method name, so the routes are api/product-variation/get,
    /// api/product-variation/add and api/product-variation/delete/{PvfvId}.
    /// </summary>
    [Route("api/product-variation/[action]")]
    [ApiController]
    public class ProductsVariationFamiliesValues : Controller
    {
        private readonly VELRANOContext _context;

        public ProductsVariationFamiliesValues(VELRANOContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Both joins are inner joins, so a link whose product or variation value no longer exists
        /// is left out; a link with PvfvPId 5 and no product 5 does not appear.
        /// </summary>
        [HttpGet]
        public IActionResult get()
        {
            try
            {
                // ToList<dynamic> runs the query at this point, and each item carries the whole
                // link entity plus only the serial number and the value text.
                var productsVariationFamiliesValues = _context.ProductsVariationFamiliesValues
                .Join(
                    _context.Products,
                    productVariation => productVariation.PvfvPId, //ID PRODUCTO DE PROPIOEDADES
                    products => products.PId, // ID PRODUCTO EN PRODUCTOS
                    (productVariation, products) => new { productVariation, products }
                ).Join( // JOIN CON VARIACIONES
                    _context.VariationFamiliesValues,
                    h => h.productVariation.PvfvVfvId,
                    variationFam => variationFam.VfvId,

                    (h, variationFam) => new
                    {
                        h.productVariation,
                        h.products.PSerialNumber,
                        variationFam.VfvValue
                    }
                ).ToList<dynamic>();
                return StatusCode(200, new Result<List<dynamic>>(productsVariationFamiliesValues));
            }
            catch (Exception e)
            {
                return StatusCode(500, new Error<string>(e.Message));
            }
        }
        /// <summary>
        /// Adds one link and answers with the full list, not just the new row.
        /// </summary>
        [HttpPost]
        public IActionResult add([FromBody] ProductsVariationFamiliesValuesRequest producto)
        {
            try
            {
                long productId = producto.PvfvPId;
                long variationId = producto.PvfvVfvId;
                try
                {
                    // Both lookups run before either result is checked, so the database is queried
                    // twice even when the product is missing.
                    Product p = _context.Products.FirstOrDefault(m => m.PId == productId);
                    VariationFamiliesValue v = _context.VariationFamiliesValues.FirstOrDefault(m => m.VfvId == variationId);

                    // If either the product or the variation value is not found, nothing is saved
                    // and the call still answers 200 with the unchanged list, so the caller cannot
                    // tell from the status that no link was added.
                    if (p != null)
                    {
                        if (v != null)
                        {
                            // The code does not look for an existing link with the same pair, so
                            // repeating the request inserts another row unless the database
                            // refuses it.
                            ProductsVariationFamiliesValue productsVariation = new ProductsVariationFamiliesValue()
                            {
                                PvfvPId = productId,
                                PvfvVfvId = variationId
                            };
                            _context.ProductsVariationFamiliesValues.Add(productsVariation);
                            _context.SaveChanges();
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors while looking up or saving answer 400, errors while building the list
                    // fall to the outer handler and answer 500, both with only the message.
                    return StatusCode(400, new Result<string>(e.Message));
                }
                // Built after SaveChanges, so a successful insert is already included in the
                // returned list.
                var productsVariationFamiliesValues = _context.ProductsVariationFamiliesValues
                .Join(
                    _context.Products,
                    productVariation => productVariation.PvfvPId, //ID PRODUCTO DE PROPIOEDADES
                    products => products.PId, // ID PRODUCTO EN PRODUCTOS
                    (productVariation, products) => new { productVariation, products }
                ).Join( // JOIN CON VARIACIONES
                    _context.VariationFamiliesValues,
                    h => h.productVariation.PvfvVfvId,
                    variationFam => variationFam.VfvId,

                    (h, variationFam) => new
                    {
                        h.productVariation,
                        h.products.PSerialNumber,
                        variationFam.VfvValue
                    }
                ).ToList<dynamic>();
                return StatusCode(200, new Result<List<dynamic>>(productsVariationFamiliesValues));
            }
            catch (Exception e)
            {
                return StatusCode(500, new Error<string>(e.Message));
            }
        }
        /// <summary>
        /// The id in the path is the link's own key, not a product or variation id.
        /// </summary>
        [HttpDelete("{PvfvId}")]
        public ActionResult delete(long PvfvId)
        {
            try
            {
                var productsVariationFamiliesValue = _context.ProductsVariationFamiliesValues.FirstOrDefault(m => m.PvfvId == PvfvId);
                // An unknown id is not an error: nothing is removed and the current list is still
                // returned with 200.
                if (productsVariationFamiliesValue != null)
                {
                    _context.ProductsVariationFamiliesValues.Remove(productsVariationFamiliesValue);
                    _context.SaveChanges();
                }
                // Read after the removal has been saved, so the deleted link is no longer in the
                // list.
                var productsVariationFamiliesValues = _context.ProductsVariationFamiliesValues
                .Join(
                    _context.Products,
                    productVariation => productVariation.PvfvPId, //ID PRODUCTO DE PROPIOEDADES
                    products => products.PId, // ID PRODUCTO EN PRODUCTOS
                    (productVariation, products) => new { productVariation, products }
                ).Join( // JOIN CON VARIACIONES
                    _context.VariationFamiliesValues,
                    h => h.productVariation.PvfvVfvId,
                    variationFam => variationFam.VfvId,

                    (h, variationFam) => new
                    {
                        h.productVariation,
                        h.products.PSerialNumber,
                        variationFam.VfvValue
                    }
                ).ToList<dynamic>();
                return StatusCode(200, new Result<List<dynamic>>(productsVariationFamiliesValues));
            }
            catch (Exception e)
            {
                return StatusCode(500, new Error<string>(e.Message));
            }
        }
    }
}
