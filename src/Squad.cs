/*
 * Maps a squad request's failure status to localized message text with the user's name filled in.
 */
using GameDatabase;
using GameDatabase.Model;

using InternetClasses;
using InternetStructs;
using ExitGames.Client.Photon;

public class Squad
{
    public static string GetLocalizedError(QueryStatusCode code, string user_name)
	{
		string error_str = string.Empty;
		switch (code)
		{
		case QueryStatusCode.NotSquadLeader:
			error_str = "SQ_NOT_LEADER_ERR";
			break;
		case QueryStatusCode.UserOffLine:
			error_str = "SQ_USER_OFFLINE_ERR";
			break;
		case QueryStatusCode.AlreadyInSquad:
			error_str = "SQ_ALREADY_IN_SQUAD_ERR";
			break;
		case QueryStatusCode.SquadIsFull:
			error_str = "SQ_SQUAD_FULL_ERR";
			break;
		case QueryStatusCode.IncorrectState:
			error_str = "SQ_SQUAD_INCORRECT_STATE_ERR";
			break;
		// Any unlisted status returns an empty string before localization.
		default:
			return string.Empty;
		}
		
		error_str = LocalizationManager.GetInstance().GetText (error_str);
		// The localized text receives user_name as {0}.
		return string.Format (error_str, user_name);
	}

}
