/*
 * Web endpoints that add a file to an open job or remove one from it, plus a helper that orders
 * history entries. Each endpoint reads the posted call and answers EA_MODULE_NOTFOUND when it
 * carries no user info. Otherwise it finds the job in Core.OpenJobs and requires a permission
 * level of 20 or more. It then changes the job through Core, saves it and returns the user's
 * virtual folders. Any exception, such as a malformed GUID or a job id missing from OpenJobs,
 * becomes EA_UNKNOWN_ERR, and every reply is a UTF-8 JSON stream.
 */
using GalveRixLib;
using GalveRixLib.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;

namespace ServiceConsole
{
    public partial class API : IAPI
    {
		/// <summary>
		/// Keeps the first entry at the head and sorts the rest ascending by CREATION_DATE_TICKS,
		/// so entries with ticks [9, 5, 1] come back as [9, 1, 5]. The caller's list loses its
		/// first entry, and an empty list throws from First().
		/// </summary>
		static public List<Dictionary<string, Object>> SortHistoryByCreationDate(List<Dictionary<string, Object>> unsortedHistory)
		{
			List<Dictionary<string, Object>> sortedHistory = new List<Dictionary<string, Object>>
			{
				unsortedHistory.First()
			};
			unsortedHistory.Remove(unsortedHistory.First());
			// OrderBy compares the boxed values with the default comparer, so all tick values must
			// be comparable with one another; entries with equal ticks keep their order.
			unsortedHistory = unsortedHistory.OrderBy(dict => dict["CREATION_DATE_TICKS"]).ToList();

			sortedHistory.AddRange(unsortedHistory);
			return sortedHistory;
		}

		public Stream DeleteFileFromTask(Stream post, string id, string fID)
		{
			var info = ApiCall.Get(post);
			string resp = ApiResp.Post("", null, ApiResult.EA_MODULE_NOTFOUND);
			if (info.UserInfo != null)
			{
				try
				{
					Guid jId = Guid.Parse(id);
					Guid fileID = Guid.Parse(fID);
					var job = Core.OpenJobs[jId];
					var history = FrontEndWCF.GetHistory(job.WorkFlowID);
					var perm = job.GetPermission(info.UserInfo);
					if (perm.PermissionLvl >= 20)
					{
						resp = ApiResp.Post("", null, ApiResult.EA_DBO_FILE_NOT_EXIST);
						// The break below leaves only the inner loop, so the remaining folders are
						// still scanned.
						foreach (KeyValuePair<string, DocumentFolder> vFolder in job.GetVFolders(info.UserInfo))
                        {
							foreach(DocumentInfo docInfo in vFolder.Value.Docs)
                            {
								// A deleted file answers the folder listing; a file that is not
								// found or not deletable answers EA_DBO_FILE_NOT_EXIST.
								if(docInfo.isDeletable && docInfo.FileID == fileID)
                                {
									Core.RemoveFileFromJob(job.ID, docInfo.FileName);
									job.Save("");
									// The folders are read again after the removal so that the
									// reply no longer lists the file.
									resp = ApiResp.Post(job.GetVFolders(info.UserInfo), info.UserInfo, ApiResult.EA_SUCCESS);
									break;
								}
							}
                        }						
					}
					else
					{
						resp = ApiResp.Post("", null, ApiResult.EA_PERM_ACCESS_DENIED);
					}
				}
				catch (Exception e)
				{
					Console.WriteLine("Error generating history " + id);
					Console.WriteLine(e.ToString());
					resp = ApiResp.Post("", null, ApiResult.EA_UNKNOWN_ERR);
				}
			}

			WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
			return new MemoryStream(Encoding.UTF8.GetBytes(resp));
		}
		public Stream AddFileToTask(Stream post, string id, string filename, string doctype, string filetype, int filesize)
		{
			var info = ApiCall.Get(post);
			string resp = ApiResp.Post("", null, ApiResult.EA_MODULE_NOTFOUND);
			if (info.UserInfo != null)
			{
				try
				{
					// filename and doctype arrive Base64-encoded, while filetype is used as given.
					filename = Encryption.B64Decode(filename);
					Console.WriteLine("Trying to upload: " + filename);
					Guid jId = Guid.Parse(id);
					var job = Core.OpenJobs[jId];
					var history = FrontEndWCF.GetHistory(job.WorkFlowID);
					var perm = job.GetPermission(info.UserInfo);
					if (perm.PermissionLvl >= 20)
					{
						DocumentInfo uploadedFile = new DocumentInfo(filename);
						uploadedFile.DocumentType = Encryption.B64Decode(doctype);
						uploadedFile.FileOwner = info.UserInfo.userGuid;
						uploadedFile.FileTime = DateTime.Now;
						uploadedFile.FileType = filetype;
						uploadedFile.FileSize = filesize;
						uploadedFile.UserCanChangeType = true;
						uploadedFile.UserCanAnnotate    = false;
						

						// When Core.AddFileToJob returns false the job is not saved, yet the reply
						// is still EA_SUCCESS.
						if (Core.AddFileToJob(job.ID, uploadedFile))
						{
							job.Save("");
						}
						resp = ApiResp.Post(job.GetVFolders(info.UserInfo), info.UserInfo, ApiResult.EA_SUCCESS);
					}
					else
					{
						// Unlike a denied delete, a denied add still returns the folder listing.
						resp = ApiResp.Post(job.GetVFolders(info.UserInfo), info.UserInfo, ApiResult.EA_PERM_ACCESS_DENIED);
					}
				}
				catch (Exception e)
				{
					Console.WriteLine("Error generating history " + id);
					Console.WriteLine(e.ToString());
					resp = ApiResp.Post("", null, ApiResult.EA_UNKNOWN_ERR);
				}
			}

			WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
			return new MemoryStream(Encoding.UTF8.GetBytes(resp));
		}
	}
}
