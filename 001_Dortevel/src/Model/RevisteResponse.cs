/*
 * Empty reply type; deserializing into it fills no fields.
 */
using Newtonsoft.Json;

namespace Dortevel.Model
{
    public class RevisteResponse
    {
    }
}
