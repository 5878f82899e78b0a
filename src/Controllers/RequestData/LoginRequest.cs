/*
 * Carries the email and password a client posts to log in.
 */
namespace melneto.Controllers.RequestData.Login;

public class LoginRequest
{
    public string email { get; set; }

    public string password { get; set; }
}
