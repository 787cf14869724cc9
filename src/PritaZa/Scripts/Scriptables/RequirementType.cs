/*
 * A single unlock condition. It compares the player's level or league with Value, and it formats
 * that condition for display.
 */
using System;

[Serializable]
public class RequirementType {
	public enum ReqType {
		Level, League
	}
	public ReqType Type;
	public float Value;

	public bool Avaible {
		get {
			switch (Type) {
				case ReqType.Level:
					return StaticData.PlayerParams.Level >= Value;
				case ReqType.League:
					return StaticData.PlayerParams.League >= Value;
				default:
					return false;
			}
		}
	}


	public override string ToString() {
		switch (Type) {
			case ReqType.Level:
				return Value.ToString("F0") + " " + Localizator.s("level");
			case ReqType.League:
				// Value is read as a league ID. An unknown ID throws inside LeagueList.GetLeague.
				return Localizator.s(LeagueList.GetLeague((int)Value).Name);
			default:
				return string.Empty;
		}
	}
}
