using System.Text.Json.Serialization;
using melneto.Helpers;
using melneto.Models;
using Microsoft.EntityFrameworkCore;

// The context types its DateTime columns "datetime": without this Npgsql refuses Unspecified dates.
AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

var builder = WebApplication.CreateBuilder(args);

// Some answers hold tracked entities whose navigations point back at each other.
builder.Services.AddControllers()
    .AddJsonOptions(options => options.JsonSerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles);
builder.Services.AddDbContext<VELRANOContext>(options =>
    options.UseNpgsql(builder.Configuration.GetConnectionString("VELRANO")));
builder.Services.AddScoped<JwtService>();

var app = builder.Build();
app.MapControllers();
app.Run();

public partial class Program { }
