using System.IdentityModel.Tokens.Jwt;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace melneto.Helpers;

/// <summary>
/// Issues and checks the login tokens: HMAC-SHA256 signed with the Jwt:Key setting, the user's id
/// as issuer, valid for a day.
/// </summary>
public class JwtService
{
    private readonly SymmetricSecurityKey _key;

    public JwtService(IConfiguration configuration)
    {
        _key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(configuration["Jwt:Key"]));
    }

    public string Generate(int id)
    {
        var header = new JwtHeader(new SigningCredentials(_key, SecurityAlgorithms.HmacSha256));
        var payload = new JwtPayload(id.ToString(), null, null, null, DateTime.UtcNow.AddDays(1));
        return new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(header, payload));
    }

    /// <summary>
    /// Returns the token when its signature and lifetime hold; throws otherwise.
    /// </summary>
    public JwtSecurityToken Verify(string jwt)
    {
        new JwtSecurityTokenHandler().ValidateToken(jwt, new TokenValidationParameters
        {
            IssuerSigningKey = _key,
            ValidateIssuerSigningKey = true,
            ValidateIssuer = false,
            ValidateAudience = false
        }, out SecurityToken validatedToken);
        return (JwtSecurityToken)validatedToken;
    }
}
