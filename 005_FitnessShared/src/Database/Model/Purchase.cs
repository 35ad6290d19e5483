/*
 * Plain holder pairing a purchase name with a type string.
 */
using System;

namespace Fitness.Shared.Database.Model
{
    public class Purchase
    {
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
