namespace Welletec.Calculations.Web.Server;

/// <summary>
/// Состояние сервера (передаётся клиентам числом в описании сервера).
/// </summary>
public enum ServerState
{
	/// <summary> Идёт инициализация </summary>
	Initializing = 0,

	/// <summary> Обычный режим </summary>
	Normal = 1,

	/// <summary> Режим обслуживания </summary>
	Maintenance = 2,
}
