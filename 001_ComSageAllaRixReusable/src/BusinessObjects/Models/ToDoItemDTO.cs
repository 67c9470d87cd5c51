using Com.Sage.AllaRix.Reusable.Converter;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Com.Sage.AllaRix.Reusable.BusinessObjects.Models
{
	public class ToDoItemDTO
	{
		[JsonProperty("fart")]
		[JsonConverter(typeof(StringToToDoItemTypeConverter))]
		public ToDoItemType Type { get; set; }

		[JsonProperty("zusatzpflicht")]
		[JsonConverter(typeof(StringToBoolConverter))]
		public bool IsAdditionalInfoNeeded { get; set; }

		[JsonProperty("nachname")]
		public string Surname { get; set; }

		[JsonProperty("vorname")]
		public string FirstName { get; set; }

		[JsonProperty("apuebgenrowid")]
		public string RowID { get; set; }

		/// <summary>
		/// Date and time arrive as separate strings. ParseStringToDate joins them and expects
		/// dd-MM-yyyy dates.
		/// </summary>
		[JsonProperty("eindat")]
		public string CreationDate { get; set; }

		[JsonProperty("einzeit")]
		public string CreationTime { get; set; }

		[JsonProperty("datumvon")]
		public string BeginDate { get; set; }

		[JsonProperty("uhrzeitvon")]
		public string BeginTime { get; set; }

		[JsonProperty("datumbis")]
		public string EndDate { get; set; }

		[JsonProperty("uhrzeitbis")]
		public string EndTime { get; set; }

		[JsonProperty("fdatum")]
		public string Deadline { get; set; }
		
		[JsonProperty("zweck")]
		public string Purpose { get; set; }

        [JsonProperty("kst_besch")]
        public string CostCenterDescription { get; set; }

        [JsonProperty("periode")]
		[JsonConverter(typeof(StringToDateTimeArrayConverter))]
		public DateTime[] Period { get; set; }

		[JsonProperty("kosten")]
		[JsonConverter(typeof(StringToNumberConverter))]
		public double Cost { get; set; }

		/// <summary>
		/// Defaults to true, so a comment stays required when the key is missing from the JSON.
		/// </summary>
		[JsonProperty("komm_pflicht_gen")]
		[JsonConverter(typeof(StringToBoolConverter))]
		public bool IsCommentNeededForAccept { get; set; } = true;

		[JsonProperty("komm_pflicht_abl")]
		[JsonConverter(typeof(StringToBoolConverter))]
		public bool IsCommentNeededForRefuse { get; set; } = true;

		[JsonProperty("ziel")]
		public string Destination { get; set; }

		[JsonProperty("abw_besch")]
		public string AbsenceLabel { get; set; }

		[JsonProperty("statusgen")]
		public string AprovalState { get; set; }

		[JsonProperty("tage")]
		public string Days { get; set; }

		[JsonProperty("stunden")]
		public string Hours { get; set; }

		[JsonProperty("subzeile")]
		public string Subline { get; set; }

		[JsonProperty("uhrzeit")]
		public string Time { get; set; }

		[JsonProperty("dnpostit")]
		public string PostIt { get; set; }
		
		[JsonProperty("abwantragdetail")]
		public List<AbsenceDetail> AbsenceDetails { get; set; }

		/// <summary>
		/// Time details reuse DocumentDetail: title, subtitle and document number.
		/// </summary>
		[JsonProperty("zeitnachweisdetail")]
		public List<DocumentDetail> TimeDetails { get; set; }

		[JsonProperty("spesendetail")]
		public List<ExpenseDetail> ExpenseDetails { get; set; }

		[JsonProperty("Detail_DetailElements")]
		public List<DetailElement> DetailElements { get; set; }

		/// <summary>
		/// The factory reads only the first entry, so hour-approval and time-correction records
		/// need at least one.
		/// </summary>
		[JsonProperty("Detail_Infolist")]
		public DetailInfo[] DetailInfos { get; set; }
	}
}
