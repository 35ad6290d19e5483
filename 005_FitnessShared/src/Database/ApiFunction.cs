/*
 * Declares an empty class with only a parameterless constructor.
 */
using System.Net.Http;

namespace Fitness.Shared.Database
{
    public class ApiFunction
    {
        public ApiFunction()
        {

        }
        

    }
}
