/*
 * Groups the zone list and the division list of one ULB with its id and name. Zones and divisions
 * have the same id-and-name shape but are separate types.
 */
using System.Collections.Generic;

namespace LMSBankApi.DTOs
{
    /// <summary>
    /// A ULB with its zones and divisions.
    /// </summary>
    public class ULBDetailsDTO
    {
        public string ULBID { get; set; }
        public string ULBName { get; set; }
        /// <summary>
        /// Both lists are null unless they are set, because nothing here creates them.
        /// </summary>
        public List<UlbZone> UlbZones { get; set; }
        public List<UlbDivision> UlbDivisions { get; set; }
    }

    public class UlbZone
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class UlbDivision
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
