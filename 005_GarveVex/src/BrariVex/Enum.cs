/*
 * Lists two printer models and language codes; SYSTEM stands apart at 100.
 */
namespace BrariVex
{
	public enum MODELID
	{
		SLD700,
		SLD800
	}

	public enum LANGID
	{
		EN,
		JP,
		FR,
		DE,
		NL,
		IT,
		ES,
		PT,
		TR,
		RU,
		CN,
		TW,
		KO,
		SYSTEM = 100
	}
}
