/*
 * Builds a save record holding the snowmobile's position, rotation, network indices and any
 * occupied seats, then puts saved players back into those seats on load. Each seat entry keeps the
 * rider's Steam ID together with the seat index, so a restore can ask for the same seat again.
 */
using System.Collections.Generic;

partial class Snowmobile {
    public RGD_Snowmobile GetRGD() {
        RGD_Snowmobile rgdSM = new RGD_Snowmobile();
        rgdSM.Position = transform.position;
        rgdSM.Rotation = transform.eulerAngles;
        rgdSM.mobileObjectIndex = (int)ObjectIndex;
        rgdSM.mobileBehaviourIndex = (int)BehaviourIndex;
        
        // Only seats with a rider are recorded, and each keeps its array index i, so gaps between
        // occupied seats survive a save.
        List <RGD_SnowmobileSeat> rgdSeatList = new List<RGD_SnowmobileSeat>();
        for (int i = 0; i < this.attachPlayerScripts.Length; i++) {
            var ap = this.attachPlayerScripts[i];
            if (ap != null && ap.HasPlayerAttached) {
                rgdSeatList.Add(new RGD_SnowmobileSeat(ap.carriedPlayer, i));
            }
        }

        // With no riders, rgdSeats is left at its default, and RestoreSeats then skips the whole
        // seat step.
        if (rgdSeatList != null && rgdSeatList.Count > 0) {
            rgdSM.rgdSeats = rgdSeatList.ToArray();
        }

        return rgdSM;
    }

    public void RestoreSeats(RGD_Snowmobile rgdSnowmobile) {
        #region restore seats
        // info: this has to be done after "NetworkID" has been set. SetNetworkID
        if (rgdSnowmobile.rgdSeats != null) {
            if (this.Network) {
                foreach (var seat in rgdSnowmobile.rgdSeats) {
                    if (seat != null) {
                        // Players who are not in the session resolve to null and their saved seat
                        // is skipped.
                        Network_Player player = this.Network.GetPlayerFromID(new Steamworks.CSteamID(seat.steamID));
                        if (player != null) {
                            // A local copy is passed by ref, so the saved record stays unchanged
                            // whatever TryTakingSeat does to the index.
                            var seatIndex = seat.seatIndex;
                            this.TryTakingSeat(player, ref seatIndex);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
