/*
 * Carries the name, email and password a client posts to register.
 */
namespace melneto.Controllers.RequestData.Register;

public class RegisterRequest
{
    public string name { get; set; }

    public string email { get; set; }

    public string password { get; set; }
}
