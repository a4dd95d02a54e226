// Stand-in for Swashbuckle.Swagger.Schema of Swashbuckle.Core: the schema given for a mapped type (MapType).
namespace Swashbuckle.Swagger
{
    public class Schema
    {
        public string type;

        public string format;
    }
}
