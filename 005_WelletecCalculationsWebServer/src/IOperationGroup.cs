namespace Welletec.Calculations.Web.Server
{
	/// <summary> Группа операций для расчета </summary>
	interface IOperationGroup
	{
		/// <summary> Идентификатор </summary>
		System.Guid Id { get; }

		/// <summary> Имя группы операции </summary>
		string Name { get; }

		/// <summary> Создать модель </summary>
		public OperationGroupDto ToDto()
		{
			// As a default interface member, this is reachable only through an IOperationGroup
			// reference unless a class declares its own.
			return new OperationGroupDto
			{
				Id = Id,
				Name = Name
			};
		}
	}
}
