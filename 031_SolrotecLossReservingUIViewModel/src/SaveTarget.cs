/*
 * Describes where a save goes: either a project or a template path, fixed by the constructor used.
 * TemplatePath throws for project targets, and Project is null for template targets.
 */
using System;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
	public class SaveTarget
	{
		private readonly IAriusProject project;
		private readonly string templatePath;

		public SaveTargetType TargetType { get; private set; }

		public IAriusProject Project
		{
			get { return project; }
		}

		public string TemplatePath
		{
			get
			{
				if (TargetType != SaveTargetType.Template)
					throw new InvalidOperationException();
				return templatePath;
			}
		}

		public SaveTarget(IAriusProject project)
		{
			TargetType = SaveTargetType.Project;
			this.project = project;
		}

		public SaveTarget(string templatePath)
		{
			TargetType = SaveTargetType.Template;
			this.templatePath = templatePath;
		}
	}
}
