/*
 * Account endpoints under the api route: register adds an inactive user with a BCrypt password
 * hash, login checks email, activation and password and then sets a JWT from JwtService as an
 * HttpOnly cookie, user checks a posted token, and logout deletes the cookie. The user check takes
 * the user id from the token's issuer.
 */
using melneto.Controllers.RequestData.Login;
using melneto.Controllers.RequestData.Register;
using melneto.Helpers;
using melneto.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using System;

namespace melneto.Controllers;

[Route ("api")]
[ApiController]
public class AuthController : Controller
{
    private readonly VELRANOContext _context;
    public readonly JwtService _jwtService;

    public AuthController(JwtService jwtService, VELRANOContext context)
    {
        _jwtService = jwtService;
        _context = context;
    }

    [HttpPost("register")]
    public IActionResult Register(RegisterRequest dto){
        try
        {
            // An existing email ends registration with status 500, and nothing is added.
            var existUser= _context.Users.FirstOrDefault(u=>u.UEmail == dto.email);
            if(existUser != null){
                return StatusCode(500,new { message = "EXISTE EL REGISTRO" });
            }

            // New accounts get UActive 0, which Login refuses, and role id 1; the BCrypt hash
            // carries its own salt.
            _context.Users.Add(new User{UName = dto.name, 
            UEmail = dto.email, 
            UPassword = BCrypt.Net.BCrypt.HashPassword(dto.password),
            UActive = 0,
            USalt = BitConverter.GetBytes(0),
            URId = 1
            });
            _context.SaveChanges();
        }
        catch (System.Exception ex)
        {
            return StatusCode(500, new { message = ex.Message });
        }
        return StatusCode(200);
    }

    [HttpPost("login")]
    public IActionResult Login(LoginRequest dto)
    {
        long idUser;
        try{
            var user = _context.Users.FirstOrDefault(u=>u.UEmail == dto.email);
            // Unknown email and wrong password share one message, and the activation check runs
            // before the password check.
            if(user==null){
                return BadRequest(new { message  = "Invalid Credentials"});
            }
            if (user.UActive==0){
            return BadRequest(new { message  = "Account has not been activated yet"});
            }
            if(!BCrypt.Net.BCrypt.Verify(dto.password, user.UPassword)){
                return BadRequest(new { message = "Invalid Credentials" });
            }
            
            idUser = user.UId;
        }
        catch(Exception e)
        {
            return StatusCode(500, new { message = e.Message });
        }
        
        // Generate takes an int, so the long UId is narrowed here.
        var jwt= _jwtService.Generate((int)idUser);

        // HttpOnly keeps browser scripts from reading the cookie, and the same token is also
        // returned in the body.
        Response.Cookies.Append("jwt",jwt, new CookieOptions{
            HttpOnly = true
        });
        return Ok(new { message = jwt });

    }

    [HttpPost("user")]
    public IActionResult User([FromBody] User jwt)
    {
        try{
            // The token comes from the posted body's UToken, not from the cookie, and any
            // exception in this block becomes 401.
            var token = _jwtService.Verify(jwt.UToken);
            int userId = int.Parse(token.Issuer);
            // A valid token whose user row is missing yields 404.
            var user = _context.Users.FirstOrDefault(u=>u.UId==userId);  
            if(user==null){
                return NotFound();
            }
        return Ok(token.RawData);}
        catch(Exception e)
        {
            return Unauthorized();
        }
    }

    [HttpPost("logout")]
    public IActionResult Logout()
    {
        // The reply is 200 whether or not a cookie was sent.
        Response.Cookies.Delete("jwt");
        return Ok(new { message = "success" });
    }
}
