using System;

namespace Sitecore.CymeVex.Infrastructure.Logging
{
	/// <summary>
	/// An attribute used by the <see cref="AttributeEntityFormatterMapper"/> class. It specifies the type 
	/// of the entity the <see cref="IEntityFormatter"/> instance, implementing this attribute, should format.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public sealed class FormatterForAttribute : Attribute
	{
		/// <summary>
		/// AllowMultiple is left false, so each formatter class names exactly one entity type. A
		/// null type is stored as given.
		/// </summary>
		private readonly Type entityType;

		/// <summary>
		/// The constructor
		/// </summary>
		/// <param name="entityType">The type of the entity the formatter instance, associated with this attribute, should format</param>
		public FormatterForAttribute(Type entityType)
		{
			this.entityType = entityType;
		}

		/// <summary>
		/// The type of the entity the formatter instance, associated with this attribute, should format.
		/// </summary>
		public Type EntityType
		{
			get { return this.entityType; }
		}
	}
}
