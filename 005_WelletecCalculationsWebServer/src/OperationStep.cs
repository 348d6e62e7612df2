using System.Collections.Generic;

using Welletec.Data.Manipulation;

namespace Welletec.Calculations.Web.Server
{
	/// <summary> Шаг операции расчета </summary>
	class OperationStep
	{
		/// <summary> Конструктор класса </summary>
		public OperationStep(string name)
		{
			Name = name;
			// Result starts as an empty list, never null, so ToDto never passes on a null result.
			Result = [];
		}


		/// <summary> Имя шага </summary>
		public string Name { get; }

		/// <summary> Состояние расчета </summary>
		public OperationState State { get; set; }

		/// <summary> Результат расчета </summary>
		public List<string> Result { get; set; }


		/// <summary> Создать модель </summary>
		public OperationStepDto ToDto()
		{
			return new OperationStepDto
			{
				State = State,
				Name = Name,
				Result = Result
		};
		}
	}
}
