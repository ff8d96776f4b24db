/*
 * Names a workflow trigger by an internal Name and a display Caption, and defines string constants
 * for Pre and Post triggers of GetAll, Get, Post, Put, Patch and Delete. ToString returns Caption,
 * so list controls show that text.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
	[Serializable]
	public class SOLRITRAWorkflowTrigger
	{
		#region Nomes dos triggers das APIs
		/// <summary>
		/// Each constant's value equals its own identifier, so the field name and the stored
		/// trigger name are the same text.
		/// </summary>
		public const string ApiGetAllPre = "ApiGetAllPre";
		public const string ApiGetAllPost = "ApiGetAllPost";
		public const string ApiGetPre = "ApiGetPre";
		public const string ApiGetPost = "ApiGetPost";
		public const string ApiPostPre = "ApiPostPre";
		public const string ApiPostPost = "ApiPostPost";
		public const string ApiPutPre = "ApiPutPre";
		public const string ApiPutPost = "ApiPutPost";
		public const string ApiPatchPre = "ApiPatchPre";
		public const string ApiPatchPost = "ApiPatchPost";
		public const string ApiDeletePre = "ApiDeletePre";
		public const string ApiDeletePost = "ApiDeletePost";
		#endregion

		public SOLRITRAWorkflowTrigger(string name, string caption) 
		{
			this.Name = name;
			this.Caption = caption;
		}

		[DataMember()]
		public string Name { get; set; }

		[DataMember()]
		public string Caption { get; set; }

		public override string ToString()
		{
			return Caption;
		}
	}
}
