namespace FriendGraph
{
    /// <summary>
    /// Every member has an explicit value, so reordering or adding members leaves existing codes
    /// unchanged. The leading digits group them: 400xx input errors, 40301 group permission, 42401
    /// IRI format, 500xx server-side failures.
    /// </summary>
    public enum CSErrorCodes
    {
		/// <summary>
		///	沒有錯誤
		/// </summary>
    	NoError = 0,

		/// <summary>
		/// 結構錯誤
		/// </summary>
    	struct_error = 40001,

		/// <summary>
		/// email 為空或格式不正確
		/// </summary>
    	email_error = 40002,

		/// <summary>
		/// preferredUsername是以英文字母開頭,不區分大小寫;字母數字以及橫線得組成
		/// </summary>
        preferred_username_error = 40003,

		/// <summary>
		/// name不可為空
		/// </summary>
        name_error = 40004,
        
        /// <summary>
		/// keyWord无效
		/// </summary>
        keyword_error = 40005,
        
        /// <summary>
		/// from大小有误
		/// </summary>
        from_size_error = 40006,
        
        /// <summary>
		/// 用户找不到
		/// </summary>
        user_not_found_error = 40007,
        
        /// <summary>
		/// iri无效
		/// </summary>
        iri_error = 40008,
        
        /// <summary>
		/// iri跟关联id得用户id系统不一致
		/// </summary>
        same_actor_iri_error = 40009,
        
        /// <summary>
		/// 传入的不是同一个站点
		/// </summary>
        not_same_host = 40010,
        
        /// <summary>
		/// chatIri没有找到
		/// </summary>
        iri_not_found_error = 40011,
        
        /// <summary>
		/// 传入的不是群组聊天iri
		/// </summary>
        not_group_iri_error = 40012,
        
        /// <summary>
		/// action类型有误
		/// </summary>
        action_type_error = 40013,
        
        /// <summary>
		/// chat类型有误
		/// </summary>
        chat_type_error = 40014,
        
        /// <summary>
		/// 用户正在listFriend
		/// </summary>
        not_unique_error = 40015,
        
        /// <summary>
		/// send列表有误
		/// </summary>
        send_request_list_error = 40016,
        
        /// <summary>
		/// receive列表有误
		/// </summary>
        receive_request_list_error = 40017,
        
        /// <summary>
		/// list参数有误
		/// </summary>
        list_error = 40018,
        
        /// <summary>
		/// 重新获取用户信息, 并要求用户更新
		/// </summary>
        need_update_data_not_found_error = 40019,
        
        /// <summary>
		/// member太多
		/// </summary>
        group_max_member_num_error = 40020,
        
        /// <summary>
		/// 本地id格式有误
		/// </summary>
        not_uuid_error = 40021,
        
        /// <summary>
		/// actorIri 具有唯一性，隨机產生重複
		/// </summary>
        instance_actor_already_exists_error = 40022,
        
        /// <summary>
		/// notes的字數限制在190以内
		/// </summary>
        note_max_character_num_error = 40023,
        
        /// <summary>
		/// isused格式有误
		/// </summary>
        isused_error = 40024,

        /// <summary>
        /// 沒有群組權限時觸發,ex:非admin 改群組名稱、簡介
        /// </summary>
        group_permission_error = 40301,

        /// <summary>
		/// iri格式有误
		/// </summary>
		activity_pub_error = 42401,
		
		/// <summary>
		/// 数据库错误, 打开数据库, 发送query error
		/// </summary>
		db_error = 50001,
		
		/// <summary>
		/// 序列化错误
		/// </summary>
		serialize_error = 50002,
		
		/// <summary>
		/// url解析错误
		/// </summary>
		url_parse_error = 50003,
		
		/// <summary>
		/// uuid解析错误
		/// </summary>
		uuid_parse_error = 50004,
		
		/// <summary>
		/// 资料库错误, 建立新数据失败
		/// </summary>
		db_create_data_error = 50005,
				
		/// <summary>
		/// 资料库错误, 建立新数据时, 寫入失敗
		/// </summary>
		prepare_create_data_error = 50006,
		
		/// <summary>
		/// 数组错误
		/// </summary>
        array_error = 50007,
        
        /// <summary>
		/// 解码失败
		/// </summary>
        unmarshal_error = 50008,
    }
}
