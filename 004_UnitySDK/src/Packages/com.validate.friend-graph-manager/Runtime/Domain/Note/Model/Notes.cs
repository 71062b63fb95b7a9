/*
 * Paged container of Note objects, with an extra IBusinessNote view built as a new list on each
 * read.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using FriendGraph.Business;
using System.Collections.Generic;
using FriendGraph.Strategy;

namespace FriendGraph.Model
{
	[Serializable]
	public class Notes : RangedDataContainer<Note, INote>, INotes, IBusinessNotes
    {
		List<IBusinessNote> IDatas<IBusinessNote>.Data
        {
			get
            {
				return Data.ConvertAll((a) => {
					return a as IBusinessNote;
				});
            }
        }
	}
}
