#!/bin/bash
# Starts the site through start.sh on a database of its own, asks each handler for the rows put
# there, and compares the bytes served with the bytes stored. Last line: N passed, N failed.
cd "$(dirname "$0")/.."
dir=$(mktemp -d)
for f in photo m_photo g_photo reg right other2 visitor; do head -c 10000 /dev/urandom > "$dir/$f"; done
cp src/images/dummyimg.png "$dir/sign"
sqlite3 "$dir/college.db" < db/schema.sql
sqlite3 "$dir/college.db" "insert into registration values ('A1', 'R1'), ('A2', 'R2'), ('A3', 'R3');
insert into stdphoto values ('A1', readfile('$dir/photo'), readfile('$dir/m_photo'), readfile('$dir/g_photo')), ('A2', X'', null, null), ('A3', null, null, null);
insert into collinfo values (readfile('$dir/sign'));
insert into Vehicle_Insurance values ('V1', readfile('$dir/reg'), readfile('$dir/right'), readfile('$dir/other2')), ('V2', null, null, null);
insert into VisitorsPhoto values ('7', readfile('$dir/visitor'));"
rm -f src/college/Principal_Signature.jpeg
bash start.sh "$dir/college.db" > "$dir/site.log" 2>&1 &
site=$!
for i in $(seq 300); do
    kill -0 $site 2>/dev/null && ! curl -sf -o /dev/null http://localhost:8080/Handlerprincipal.ashx || break
    sleep 1
done

passed=0 failed=0
check() {
    local name=$1
    shift
    if "$@"; then passed=$((passed + 1)); echo "ok: $name"; else failed=$((failed + 1)); echo "FAILED: $name"; fi
}
serves() {
    [ "$(curl -s -o "$dir/got" -w '%{http_code}' "http://localhost:8080/$1")" = 200 ] && cmp -s "$dir/got" "$2"
}
one_connection() {  # established connections at the stand-in's port 1433 (0599 in /proc/net/tcp)
    [ "$(awk '$2 ~ /:0599$/ && $4 == "01"' /proc/net/tcp | wc -l)" = 1 ]
}
jpeg() {
    [ "$(head -c 3 "$1" | od -An -tx1)" = " ff d8 ff" ]
}
check "Handler2 serves the student's photo by roll number" serves "Handler2.ashx?rollno=R1" "$dir/photo"
check "Handler2 serves dummyimg.png for an empty photo" serves "Handler2.ashx?rollno=R2" src/images/dummyimg.png
check "Handler2 serves dummyimg.png for a photo not stored" serves "Handler2.ashx?rollno=R3" src/images/dummyimg.png
check "Handler2 serves dummyimg.png for a roll number with no photo row" serves "Handler2.ashx?rollno=R9" src/images/dummyimg.png
check "Handler8 serves the mother's photo" serves "Handler8.ashx?id=A1" "$dir/m_photo"
check "Hmotherphoto serves the mother's photo" serves "Hmotherphoto.ashx?id=A1" "$dir/m_photo"
check "Hgaurdianphoto serves the guardian's photo" serves "Hgaurdianphoto.ashx?id=A1" "$dir/g_photo"
check "Hgaurdianphoto answers an empty id with nothing" serves "Hgaurdianphoto.ashx?id=" /dev/null
check "Hgaurdianphoto answers an unknown id with nothing" serves "Hgaurdianphoto.ashx?id=A9" /dev/null
check "Handlerprincipal serves the principal's signature" serves Handlerprincipal.ashx "$dir/sign"
check "Principalsign serves the principal's signature" serves Principalsign.ashx "$dir/sign"
check "Principalsign saves it as a JPEG in src/college/" jpeg src/college/Principal_Signature.jpeg
check "Veh_Reg_Photo serves the vehicle's registration photo" serves "Veh_Reg_Photo.ashx?id=V1" "$dir/reg"
check "Veh_Right_Photo serves the vehicle's right photo" serves "Veh_Right_Photo.ashx?id=V1" "$dir/right"
check "Veh_Other2_Photo serves the vehicle's other photo" serves "Veh_Other2_Photo.ashx?id=V1" "$dir/other2"
check "VisitorPhoto serves the visitor's photo" serves "VisitorPhoto.ashx?VisitorID=7" "$dir/visitor"
for u in "Handler8.ashx?id=A3" "Hmotherphoto.ashx?id=A3" "Hgaurdianphoto.ashx?id=A3" "Veh_Reg_Photo.ashx?id=V2" "Veh_Right_Photo.ashx?id=V2" "Veh_Other2_Photo.ashx?id=V2"; do
    curl -s -o /dev/null "http://localhost:8080/$u"
done
check "The handlers close their connection also when no photo is stored" one_connection

kill $site
wait $site 2>/dev/null
[ $failed = 0 ] || tail -n 40 "$dir/site.log"
rm -rf "$dir"
echo "$passed passed, $failed failed"
[ $failed = 0 ]
