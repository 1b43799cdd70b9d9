/*
 * Holds a formation leader, its planes, and the planes currently off-screen.
 */
using System.Collections.Generic;

public class AircraftGroup
{
    public List<IAircraft> Planes;
    public List<IAircraft> Invisible;

    public IAircraft leader;
    public AircraftGroup(IAircraft leaderParam)
    {
        Planes = new List<IAircraft>();
        Invisible = new List<IAircraft>();
        leader = leaderParam;
    }
}
